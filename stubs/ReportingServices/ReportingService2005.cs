// Stand-in for the SQL Server Reporting Services (SSRS) web service's SOAP proxy ReportingService2005 (not
// Microsoft's code), written for this project with only the calls the project makes. Each call reads the
// server's catalog from its folder (see Catalog), does its work there and writes it back; errors come as
// SoapException (error code in Detail), an unreachable server as WebException.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace ZenraRel.ReportService
{
    public class ReportingService2005
    {
        public ReportingService2005()
        {
            Timeout = 100000;
        }

        /// <summary>The service's address, e.g. http://localhost/ReportServer/ReportService2005.asmx.</summary>
        public string Url { get; set; }
        /// <summary>Kept, not checked: the stand-in lets every caller in.</summary>
        public ICredentials Credentials { get; set; }
        public bool PreAuthenticate { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public int Timeout { get; set; }

        private Catalog Open()
        {
            return Catalog.Open(Url);
        }

        private static CatalogItem ItemOf(XElement item)
        {
            return new CatalogItem { Path = Catalog.PathOf(item), Type = Catalog.TypeOf(item) };
        }

        #region Items
        public CatalogItem[] ListChildren(string Item, bool Recursive)
        {
            Catalog catalog = Open();
            string folder = Catalog.PathOf(catalog.Get(Item, ItemTypeEnum.Folder));
            return catalog.Items.Where(i => Catalog.IsBelow(Catalog.PathOf(i), folder)
                    && (Recursive || Catalog.SamePath(Catalog.ParentOf(Catalog.PathOf(i)), folder)))
                .OrderBy(i => Catalog.PathOf(i), StringComparer.OrdinalIgnoreCase).Select(ItemOf).ToArray();
        }

        /// <summary>The items below Folder whose property matches any condition (Contains, ignoring case).</summary>
        public CatalogItem[] FindItems(string Folder, BooleanOperatorEnum BooleanOperator, SearchCondition[] Conditions)
        {
            // BooleanOperator is ignored here: one matching condition is always enough, while the
            // real service with And needs every condition to match.
            Catalog catalog = Open();
            string folder = Catalog.PathOf(catalog.Get(Folder, ItemTypeEnum.Folder));
            return catalog.Items.Where(i => Catalog.IsBelow(Catalog.PathOf(i), folder)
                    && (Conditions == null || Conditions.Length == 0 || Conditions.Any(c => Matches(i, c))))
                .OrderBy(i => Catalog.PathOf(i), StringComparer.OrdinalIgnoreCase).Select(ItemOf).ToArray();
        }

        private static bool Matches(XElement item, SearchCondition condition)
        {
            string value = condition.Name == "Name" ? Catalog.NameOf(Catalog.PathOf(item))
                : item.Elements("Property").Where(p => (string)p.Attribute("Name") == condition.Name)
                    .Select(p => (string)p.Attribute("Value")).FirstOrDefault();
            return value != null && value.IndexOf(condition.Value ?? "", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public void CreateFolder(string Folder, string Parent, Property[] Properties)
        {
            Catalog catalog = Open();
            catalog.Put(Folder, Parent, ItemTypeEnum.Folder, false, Properties);
            catalog.Save();
        }

        /// <summary>Stores the report definition (it must be XML) and the data sources it declares.</summary>
        public Warning[] CreateReport(string Report, string Parent, bool Overwrite, byte[] Definition, Property[] Properties)
        {
            Catalog catalog = Open();
            XElement rdl;
            try
            {
                rdl = XDocument.Load(new MemoryStream(Definition ?? new byte[0])).Root;
            }
            catch (XmlException e)
            {
                throw Catalog.Fault("rsInvalidReportDefinition", "The report definition is not valid: " + e.Message);
            }
            XElement item = catalog.Put(Report, Parent, ItemTypeEnum.Report, Overwrite, Properties);
            catalog.WriteContent(item, Definition);
            item.Elements("DataSource").Remove();
            int unresolved = 0;
            foreach (XElement ds in rdl.Elements().Where(e => e.Name.LocalName == "DataSources").Elements().Where(e => e.Name.LocalName == "DataSource"))
            {
                XElement reference = ds.Elements().FirstOrDefault(e => e.Name.LocalName == "DataSourceReference");
                XElement props = ds.Elements().FirstOrDefault(e => e.Name.LocalName == "ConnectionProperties");
                XElement stored = new XElement("DataSource", new XAttribute("Name", (string)ds.Attribute("Name") ?? ""));
                if (reference != null)
                {
                    string path = reference.Value.StartsWith("/") ? reference.Value : Catalog.Combine(Parent, reference.Value);
                    stored.SetAttributeValue("Reference", path);
                    XElement target = catalog.Find(path);
                    unresolved += target == null || Catalog.TypeOf(target) != ItemTypeEnum.DataSource ? 1 : 0;
                }
                else if (props != null)
                {
                    Func<string, string> value = n => props.Elements().Where(e => e.Name.LocalName == n).Select(e => e.Value).FirstOrDefault();
                    stored.Add(DefinitionElement(new DataSourceDefinition
                    {
                        Extension = value("DataProvider"),
                        ConnectString = value("ConnectString"),
                        CredentialRetrieval = value("IntegratedSecurity") == "true" ? CredentialRetrievalEnum.Integrated : CredentialRetrievalEnum.None,
                        Enabled = true,
                    }));
                }
                item.Add(stored);
            }
            // The warnings returned below carry no code, message or severity in this stub, unlike
            // the real service's warnings.
            catalog.Save();
            // A warning for each shared data source the report names that is not on the server.
            return Enumerable.Range(0, unresolved).Select(i => new Warning()).ToArray();
        }

        public void CreateResource(string Resource, string Parent, bool Overwrite, byte[] Contents, string MimeType, Property[] Properties)
        {
            Catalog catalog = Open();
            XElement item = catalog.Put(Resource, Parent, ItemTypeEnum.Resource, Overwrite, Properties);
            item.SetAttributeValue("MimeType", MimeType);
            catalog.WriteContent(item, Contents);
            catalog.Save();
        }

        public void CreateDataSource(string DataSource, string Parent, bool Overwrite, DataSourceDefinition Definition, Property[] Properties)
        {
            if (Definition == null)
            {
                throw Catalog.Fault("rsInvalidDataSourceDefinition", "A data source needs a definition.");
            }
            Catalog catalog = Open();
            XElement item = catalog.Put(DataSource, Parent, ItemTypeEnum.DataSource, Overwrite, Properties);
            item.Elements("Definition").Remove();
            item.Add(DefinitionElement(Definition));
            catalog.Save();
        }

        public byte[] GetReportDefinition(string Report)
        {
            Catalog catalog = Open();
            return File.ReadAllBytes(catalog.ContentFile(catalog.Get(Report, ItemTypeEnum.Report)));
        }

        public DataSourceDefinition GetDataSourceContents(string DataSource)
        {
            return ReadDefinition(Open().Get(DataSource, ItemTypeEnum.DataSource).Element("Definition"));
        }

        /// <summary>The item's properties (Properties names those wanted; null gives all).</summary>
        public Property[] GetProperties(string Item, Property[] Properties)
        {
            XElement item = Open().Get(Item);
            Property[] all = new[]
            {
                new Property { Name = "Name", Value = Catalog.NameOf(Catalog.PathOf(item)) },
                new Property { Name = "Path", Value = Catalog.PathOf(item) },
                new Property { Name = "Type", Value = (string)item.Attribute("Type") },
                new Property { Name = "CreationDate", Value = (string)item.Attribute("CreationDate") },
                new Property { Name = "ModifiedDate", Value = (string)item.Attribute("ModifiedDate") },
            }.Concat(item.Elements("Property").Select(p => new Property { Name = (string)p.Attribute("Name"), Value = (string)p.Attribute("Value") }))
            .ToArray();
            return Properties == null ? all : all.Where(p => Properties.Any(w => w.Name == p.Name)).ToArray();
        }

        /// <summary>Deletes the item, what lies below it and the subscriptions of the reports among them.</summary>
        public void DeleteItem(string Item)
        {
            Catalog catalog = Open();
            string path = Catalog.PathOf(catalog.Get(Item));
            if (path == Catalog.Root)
            {
                throw Catalog.Fault("rsAccessDenied", "The root folder cannot be deleted.");
            }
            foreach (XElement item in catalog.Items.Where(i => Catalog.SamePath(Catalog.PathOf(i), path) || Catalog.IsBelow(Catalog.PathOf(i), path)).ToList())
            {
                if (item.Attribute("Content") != null)
                {
                    File.Delete(catalog.ContentFile(item));
                }
                catalog.Data.Elements("Subscription").Where(s => Catalog.SamePath((string)s.Attribute("Report"), Catalog.PathOf(item))).Remove();
                item.Remove();
            }
            catalog.Save();
        }

        /// <summary>Moves (or renames) the item and what lies below it.</summary>
        public void MoveItem(string Item, string Target)
        {
            Catalog catalog = Open();
            string from = Catalog.PathOf(catalog.Get(Item));
            string to = Catalog.Normalize(Target);
            if (from == Catalog.Root || Catalog.IsBelow(to, from))
            {
                throw Catalog.Fault("rsInvalidMove", "'" + from + "' cannot be moved to '" + to + "'.");
            }
            if (catalog.Find(to) != null)
            {
                throw Catalog.Fault("rsItemAlreadyExists", "The item '" + to + "' already exists.");
            }
            catalog.Get(Catalog.ParentOf(to), ItemTypeEnum.Folder);
            // Items, reports' data source references and subscriptions follow the move.
            foreach (XElement element in catalog.Data.Descendants())
            {
                foreach (string name in new[] { "Path", "Report", "Reference" })
                {
                    string path = (string)element.Attribute(name);
                    if (path != null && (Catalog.SamePath(path, from) || Catalog.IsBelow(path, from)))
                    {
                        element.SetAttributeValue(name, to + path.Substring(from.Length));
                    }
                }
            }
            catalog.Save();
        }
        #endregion

        #region Data sources
        private static XElement DefinitionElement(DataSourceDefinition d)
        {
            return new XElement("Definition", new XAttribute("ConnectString", d.ConnectString ?? ""),
                new XAttribute("CredentialRetrieval", d.CredentialRetrieval), new XAttribute("Enabled", d.Enabled),
                new XAttribute("Extension", d.Extension ?? ""), new XAttribute("WindowsCredentials", d.WindowsCredentials),
                d.Prompt == null ? null : new XAttribute("Prompt", d.Prompt));
        }

        private static DataSourceDefinition ReadDefinition(XElement e)
        {
            return new DataSourceDefinition
            {
                ConnectString = (string)e.Attribute("ConnectString"),
                CredentialRetrieval = (CredentialRetrievalEnum)Enum.Parse(typeof(CredentialRetrievalEnum), (string)e.Attribute("CredentialRetrieval")),
                Enabled = (bool)e.Attribute("Enabled"),
                EnabledSpecified = true,
                Extension = (string)e.Attribute("Extension"),
                Prompt = (string)e.Attribute("Prompt"),
                WindowsCredentials = (bool)e.Attribute("WindowsCredentials"),
            };
        }

        /// <summary>The report's data sources: a reference to a shared data source or a definition of its own.</summary>
        public DataSource[] GetItemDataSources(string Item)
        {
            return Open().Get(Item, ItemTypeEnum.Report).Elements("DataSource").Select(e => new DataSource
            {
                Name = (string)e.Attribute("Name"),
                Item = e.Attribute("Reference") != null
                    ? (DataSourceDefinitionOrReference)new DataSourceReference { Reference = (string)e.Attribute("Reference") }
                    : e.Element("Definition") != null ? ReadDefinition(e.Element("Definition")) : null,
            }).ToArray();
        }

        /// <summary>Binds data sources the report declares (by name) to a shared data source or a definition.</summary>
        public void SetItemDataSources(string Item, DataSource[] DataSources)
        {
            Catalog catalog = Open();
            XElement report = catalog.Get(Item, ItemTypeEnum.Report);
            foreach (DataSource ds in DataSources ?? new DataSource[0])
            {
                XElement stored = report.Elements("DataSource").FirstOrDefault(e => string.Equals((string)e.Attribute("Name"), ds.Name, StringComparison.OrdinalIgnoreCase));
                if (stored == null)
                {
                    throw Catalog.Fault("rsDataSourceNotFound", "The report '" + Catalog.PathOf(report) + "' has no data source '" + ds.Name + "'.");
                }
                DataSourceReference reference = ds.Item as DataSourceReference;
                DataSourceDefinition definition = ds.Item as DataSourceDefinition;
                if (reference == null && definition == null)
                {
                    throw Catalog.Fault("rsInvalidDataSourceDefinition", "The data source '" + ds.Name + "' is given no reference or definition.");
                }
                stored.RemoveNodes();
                stored.SetAttributeValue("Reference", null);
                if (reference != null)
                {
                    stored.SetAttributeValue("Reference", Catalog.PathOf(catalog.Get(reference.Reference, ItemTypeEnum.DataSource)));
                }
                else
                {
                    stored.Add(DefinitionElement(definition));
                }
            }
            catalog.Save();
        }
        #endregion

        #region Security
        /// <summary>The policies in force on the item: its own, or those of the nearest folder above it that has its own.</summary>
        public Policy[] GetPolicies(string Item, out bool InheritParent)
        {
            Catalog catalog = Open();
            XElement item = catalog.Get(Item);
            InheritParent = (bool)item.Attribute("Inherit");
            while ((bool)item.Attribute("Inherit"))
            {
                item = catalog.Get(Catalog.ParentOf(Catalog.PathOf(item)));
            }
            return catalog.ReadPolicies(item);
        }

        public void SetPolicies(string Item, Policy[] Policies)
        {
            Catalog catalog = Open();
            XElement item = catalog.Get(Item);
            XElement list = Catalog.PoliciesElement("Policies", Policies, catalog.CatalogRoles());
            item.Elements("Policy").Remove();
            item.Add(list.Elements());
            item.SetAttributeValue("Inherit", false);
            catalog.Save();
        }

        public void InheritParentSecurity(string Item)
        {
            Catalog catalog = Open();
            XElement item = catalog.Get(Item);
            if (Catalog.PathOf(item) == Catalog.Root || (bool)item.Attribute("Inherit"))
            {
                throw Catalog.Fault("rsInvalidPolicyOperation", "The item '" + Catalog.PathOf(item) + "' cannot take its parent's security (the root, or it already does).");
            }
            item.Elements("Policy").Remove();
            item.SetAttributeValue("Inherit", true);
            catalog.Save();
        }

        public Policy[] GetSystemPolicies()
        {
            Catalog catalog = Open();
            return catalog.ReadPolicies(catalog.Data.Element("SystemPolicies"));
        }

        public void SetSystemPolicies(Policy[] Policies)
        {
            Catalog catalog = Open();
            catalog.Data.Element("SystemPolicies").ReplaceWith(Catalog.PoliciesElement("SystemPolicies", Policies, catalog.Roles(SecurityScopeEnum.System)));
            catalog.Save();
        }

        public Role[] ListRoles(SecurityScopeEnum SecurityScope)
        {
            return Open().Roles(SecurityScope);
        }

        public void GetRoleProperties(string Name, out string Description)
        {
            Role role = Open().Roles(SecurityScopeEnum.All).FirstOrDefault(r => string.Equals(r.Name, Name, StringComparison.OrdinalIgnoreCase));
            if (role == null)
            {
                throw Catalog.Fault("rsRoleNotFound", "The role '" + Name + "' does not exist.");
            }
            Description = role.Description;
        }
        #endregion

        #region Schedules and subscriptions
        /// <summary>The server's shared schedules (the Schedule elements of its catalog.xml).</summary>
        public Schedule[] ListSchedules()
        {
            // Only the ID is filled in this stub; the real service also returns each schedule's
            // name and definition.
            return Open().Data.Element("Schedules").Elements("Schedule").Select(s => new Schedule { ScheduleID = (string)s.Attribute("ID") }).ToArray();
        }

        /// <summary>The reports with a subscription that runs on the shared schedule.</summary>
        public CatalogItem[] ListScheduledReports(string ScheduleID)
        {
            Catalog catalog = Open();
            if (!catalog.Data.Element("Schedules").Elements("Schedule").Any(s => (string)s.Attribute("ID") == ScheduleID))
            {
                throw Catalog.Fault("rsScheduleNotFound", "The schedule '" + ScheduleID + "' does not exist.");
            }
            return catalog.Data.Elements("Subscription").Where(s => (string)s.Attribute("MatchData") == ScheduleID)
                .Select(s => (string)s.Attribute("Report")).Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(p => ItemOf(catalog.Get(p))).ToArray();
        }

        /// <summary>The subscriptions of the report (or of the reports below the folder; null: all), by owner when given.</summary>
        public Subscription[] ListSubscriptions(string Report, string Owner)
        {
            Catalog catalog = Open();
            string path = Report == null ? null : Catalog.PathOf(catalog.Get(Report));
            return catalog.Data.Elements("Subscription")
                .Where(s => path == null || Catalog.SamePath((string)s.Attribute("Report"), path) || Catalog.IsBelow((string)s.Attribute("Report"), path))
                .Where(s => Owner == null || string.Equals((string)s.Attribute("Owner"), Owner, StringComparison.OrdinalIgnoreCase))
                .Select(s => new Subscription { SubscriptionID = (string)s.Attribute("ID"), Path = (string)s.Attribute("Report"), Description = (string)s.Attribute("Description") })
                .ToArray();
        }

        private static XElement SubscriptionOf(Catalog catalog, string id)
        {
            XElement s = catalog.Data.Elements("Subscription").FirstOrDefault(e => (string)e.Attribute("ID") == id);
            if (s == null)
            {
                throw Catalog.Fault("rsSubscriptionNotFound", "The subscription '" + id + "' does not exist.");
            }
            return s;
        }

        public void DeleteSubscription(string SubscriptionID)
        {
            Catalog catalog = Open();
            SubscriptionOf(catalog, SubscriptionID).Remove();
            catalog.Save();
        }

        public string CreateSubscription(string Report, ExtensionSettings ExtensionSettings, string Description, string EventType, string MatchData, ParameterValue[] Parameters)
        {
            Catalog catalog = Open();
            string report = Catalog.PathOf(catalog.Get(Report, ItemTypeEnum.Report));
            string id = Guid.NewGuid().ToString();
            catalog.Data.Add(new XElement("Subscription", new XAttribute("ID", id), new XAttribute("Report", report),
                new XAttribute("Owner", Catalog.CurrentUser), new XAttribute("Description", Description ?? ""),
                new XAttribute("EventType", EventType ?? ""), new XAttribute("MatchData", MatchData ?? ""),
                new XAttribute("Status", "New Subscription"),
                new XElement("Extension", ToXml(ExtensionSettings)), new XElement("Parameters", ToXml(Parameters))));
            catalog.Save();
            return id;
        }

        public void GetSubscriptionProperties(string SubscriptionID, out ExtensionSettings ExtensionSettings, out string Description,
            out ActiveState Active, out string Status, out string EventType, out string MatchData, out ParameterValue[] Parameters)
        {
            XElement s = SubscriptionOf(Open(), SubscriptionID);
            ExtensionSettings = FromXml<ExtensionSettings>(s.Element("Extension").Value);
            Description = (string)s.Attribute("Description");
            // This stub always gives a fresh ActiveState with nothing set, where the real service
            // reports the subscription's actual state.
            Active = new ActiveState();
            Status = (string)s.Attribute("Status");
            EventType = (string)s.Attribute("EventType");
            MatchData = (string)s.Attribute("MatchData");
            Parameters = FromXml<ParameterValue[]>(s.Element("Parameters").Value);
        }

        private static string ToXml<T>(T value)
        {
            if (value == null)
            {
                return "";
            }
            StringWriter writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, value);
            return writer.ToString();
        }

        private static T FromXml<T>(string xml)
        {
            return xml == "" ? default(T) : (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
        }
        #endregion
    }
}
