/*
 * Wraps a ReportingService2005 SOAP proxy (_rs) with helpers for Reporting Services. The helpers
 * connect, test whether folders, reports and resources exist, create and delete catalog items,
 * publish report definitions, resources and data sources, and rewire data source references. They
 * also read and grant security policies and work with schedules and subscriptions. Connect must
 * run first: it builds _rs, picks Integrated or Basic credentials by constructor, probes the
 * server and caches the shared schedule IDs that FixMatchData consults. Most path arguments are
 * resolved against the mutable current folder _path through URLPath and URLPathCombine, and
 * ListChildren, GetCatalogItem and SetSystemWideRoleOnFolder change _path as a side effect, so a
 * relative path depends on earlier calls. Many helpers log failures through ExceptionLogging and
 * return null or nothing, while Connect, WriteReport, DownloadReport and SetSystemWideRole let
 * exceptions out.
 */
using ZenraRel.ReportService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using System.Net;
using System.Web.Services.Protocols;
using GARRORIO.Common;
using System.Security.Principal;
using Microsoft.Win32;
using ZenraRel;
using System.Xml;

namespace DorveTix.SSRS
{
    /// <summary>
    /// Each instance holds one proxy, one credential choice and one current folder, so the outcome
    /// of a call can depend on what earlier calls on the same instance left in _path.
    /// </summary>
    public class ReportServiceHelper
    {
        /// <summary>
        /// Set to true by Connect once the probe call succeeds. Connect only runs its probe loop
        /// while this is false, so setting it to true by hand before Connect makes Connect skip the
        /// probe and the schedule list refresh.
        /// </summary>
        public bool Connected 
        {
            get { return this._Connected; }
            set { this._Connected = value; }
        }

        /// <summary>
        /// Selects how Connect fills the proxy credentials: Basic builds a NetworkCredential from
        /// the stored user, password and domain, and Integrated uses the process default
        /// credentials.
        /// </summary>
        private enum AuthenticationType
        {
            Basic,
            Integrated
        }

        /// <summary>
        /// The parameterless constructor keeps Integrated; only the three-argument constructor
        /// switches this to Basic.
        /// </summary>
        private AuthenticationType _authenticationType = AuthenticationType.Integrated;
        /// <summary>
        /// Appended to the normalized server URL in Connect to form the SOAP endpoint address given
        /// to the proxy.
        /// </summary>
        private const string wsdl = "/ReportService2005.asmx";
        /// <summary>
        /// Used by CreateFolderPath as the stop condition for its upward recursion, so the catalog
        /// root itself is never created.
        /// </summary>
        private const string Root = "/";
        private const int _MaxFileUploadSize = (4 * 1024);

        private string _authUser = "report_user"; 
        private string _authPassword = "<password>";
        private string _authDomain = "EXAMPLEDOMAIN";

        /// <summary>
        /// Full endpoint address, the normalized URL plus the wsdl suffix; kept alongside _Url but
        /// only assigned to the proxy in Connect.
        /// </summary>
        private string _SoapUrl;
        private string _Url;
        private bool _Connected;
        /// <summary>
        /// Null until Connect creates it; every method that calls _rs throws NullReferenceException
        /// if Connect has not run.
        /// </summary>
        private ReportingService2005 _rs; 

        /// <summary>
        /// Current base folder that URLPath combines with relative paths. Starts at "/" and is
        /// overwritten by ListChildren, GetCatalogItem and, temporarily, SetSystemWideRoleOnFolder.
        /// </summary>
        private string _path = "/";
        private List<ReportSubscription> _reportSubscriptionList;
        /// <summary>
        /// IDs of the server's shared schedules, refilled on each successful Connect probe.
        /// FixMatchData treats any match data found here as a shared schedule ID rather than an XML
        /// schedule definition.
        /// </summary>
        private List<string> _scheduleList = new List<string>();

        /// <summary>
        /// Read-only view of the normalized base URL; null before Connect.
        /// </summary>
        public string URL
        {
            get { return _Url; }
        }

        /// <summary>
        /// Exposes the same _path that URLPath uses, so setting it changes how every later relative
        /// path is resolved.
        /// </summary>
        public string RootPath
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// Integrated mode: Connect will authenticate with the credentials of the running process.
        /// </summary>
        public ReportServiceHelper()
        {
            _authenticationType = AuthenticationType.Integrated;
        }

        /// <summary>
        /// Basic mode: the three values replace the field defaults and are combined into a
        /// NetworkCredential by Connect.
        /// </summary>
        public ReportServiceHelper(string authUser, string authPassword, string authDomain)
        {
            _authenticationType = AuthenticationType.Basic;
            _authUser = authUser;
            _authPassword = authPassword;
            _authDomain = authDomain;
        }

        /// <summary>
        /// Replaces two-letter spellings with Danish letters in a fixed order: lowercase pairs
        /// first, then capitalised, then uppercase. The replacement happens anywhere in the text,
        /// including inside words. For example, "Aabenraa" becomes "Aabenrå" after the "aa" step
        /// and "Åbenrå" after the "Aa" step, and "Michael" becomes "Michæl".
        /// </summary>
        public string ReplaceDKLetters(string input){
            return input.Replace("oe", "ø").Replace("aa", "å").Replace("ae", "æ")
                .Replace("Oe", "Ø").Replace("Aa", "Å").Replace("Ae", "Æ")
                .Replace("OE", "Ø").Replace("AA", "Å").Replace("AE", "Æ");
        }

        /// <summary>
        /// Joins a root and a sub path with '/' separators by going through Path.Combine with the
        /// platform separator and converting back. For example, root "/Reports" and sub "/Sales"
        /// give "Sales", then "\Reports\Sales" on Windows, then "/Reports/Sales". An empty root
        /// yields the sub path alone, and a null argument throws.
        /// </summary>
        public string URLPathCombine(string root, string subPath)
        {
            // Path.Combine returns the second argument unchanged when it is rooted, so one leading
            // slash is stripped to keep the root. Only one slash is removed, so "//x" would still
            // be rooted and discard the root.
            if (subPath.StartsWith("/"))
                subPath = subPath.Substring(1, subPath.Length - 1);
            return 
                System.IO.Path.Combine(root.Replace('/', System.IO.Path.DirectorySeparatorChar)
                , subPath.Replace('/', System.IO.Path.DirectorySeparatorChar))
                .Replace(System.IO.Path.DirectorySeparatorChar, '/');
        }

        /// <summary>
        /// Resolves a path relative to the current _path, so the same argument can point to
        /// different items after _path changes.
        /// </summary>
        public string URLPath(string subPath)
        {
            return URLPathCombine(_path, subPath);
        }

        /// <summary>
        /// Sets _path to the listed folder before listing, so later URLPath calls resolve relative
        /// to it. SetSystemWideRoleOnFolder depends on this and restores _path afterwards.
        /// </summary>
        public CatalogItem[] ListChildren(string path, bool recursive)
        {
            _path = path;
            return _rs.ListChildren(_path, recursive);
        }

        /// <summary>
        /// Like ListChildren, this moves _path to the searched folder as a side effect before
        /// delegating to FindFirst.
        /// </summary>
        public CatalogItem GetCatalogItem(ItemTypeEnum type, string path, string folderName)
        {
            _path = path;
            return FindFirst(type, path, folderName);
        }

        /// <summary>
        /// Searches the subtree under path and returns the first item whose type matches and whose
        /// Path equals path and folderName joined directly. No separator is added, so path must end
        /// with "/": "/Reports/" plus "Sales" gives "/Reports/Sales". Returns null when nothing
        /// matches.
        /// </summary>
        private CatalogItem FindFirst(ItemTypeEnum type, string path, string folderName)
        {
            string fullName = path + folderName;
            SearchCondition[] searchConditions = new SearchCondition[1];

            SearchCondition searchConditionsElem = new SearchCondition();
            searchConditionsElem.Condition = ConditionEnum.Contains;
            searchConditionsElem.ConditionSpecified = true;
            searchConditionsElem.Name = "Name";
            searchConditionsElem.Value = "";

            searchConditions[0] = searchConditionsElem;

            CatalogItem[] catalogItems;
            // FindItems can return many items from the whole subtree, so the exact type and path
            // comparison below decides the result.
            catalogItems = _rs.FindItems(path
                            , BooleanOperatorEnum.Or
                            , searchConditions);
            foreach (CatalogItem item in catalogItems)
            {
                if (item.Type == type && item.Path == fullName)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Tests whether an item of the given type exists as a direct child named name under path.
        /// Both parts are normalized to one absolute path before the exact comparison. For example,
        /// "Reports" and "Sales" give "/Reports/Sales", and "/" and "Sales" give "/Sales". Each
        /// call costs one FindItems round trip.
        /// </summary>
        public bool CheckExist(ItemTypeEnum type, string path, string name)
        {
            bool ret = false;

            string strPath = (path.StartsWith("/") ? "" : "/") + path;
            string fullName = strPath + (strPath.EndsWith("/") ? "" : "/") + name; 
            SearchCondition[] searchConditions = new SearchCondition[1];

            SearchCondition searchConditionsElem = new SearchCondition();
            searchConditionsElem.Condition = ConditionEnum.Contains;
            searchConditionsElem.ConditionSpecified = true;
            searchConditionsElem.Name = "Name";
            // The search is a contains match on the name over the subtree, so it can return items
            // like "Sales2" or items in deeper folders. The loop below keeps only the one whose
            // full path and type are exactly right.
            searchConditionsElem.Value = name;

            searchConditions[0] = searchConditionsElem;

            CatalogItem[] catalogItems;
            catalogItems = _rs.FindItems(strPath
                            , BooleanOperatorEnum.Or
                            , searchConditions);
            foreach (CatalogItem item in catalogItems)
            {
                // Type must also match, so a report and a folder with the same path are told
                // apart. The loop stops at the first hit.
                if (item.Type == type && item.Path == fullName)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }
        
        /// <summary>
        /// Checker om en mappe findes
        /// </summary>
        /// <param name="path">Mappen der skal tjekkes</param>
        /// <param name="name">Navnet på mappen</param>
        /// <returns>Resultat til kontrol af forekomst af mappen</returns>
        public bool CheckFolderExist(string path, string name)
        {
            // An empty name means path already holds the full folder path, so the single-argument
            // walk is used instead.
            if (name == "")
                return CheckFolderExist(path);
            // An empty parent path is turned into "/" so CheckExist searches from the root. Other
            // paths are passed through and normalized inside CheckExist.
            return CheckExist(ItemTypeEnum.Folder, (path == "" ? "/" : "") + path, name );
        }

        /// <summary>
        /// Checker om en mappe findes
        /// </summary>
        /// <param name="path">Mappen der skal tjekkes (fuldt path til mappen)</param>
        /// <returns>Resultat til kontrol af forekomst af mappen</returns>
        public bool CheckFolderExist(string path)
        {
            // Checks a full folder path by recursing from the leaf up to the root, so every
            // ancestor must exist too. For example, "/A/B/C" splits into "", "A", "B", "C". The
            // leaf is "C" and the parent is "/A/B", which recurses to "/A" and then to parent "",
            // checked as "/A". An empty path counts as existing. A trailing slash leaves an empty
            // last segment, so callers strip it first.
            bool ret = true;
            string strPath;
            if (path == "")
                return true;
            strPath = (!path.StartsWith("/") ? "/" : "") + path;
            string[] items = strPath.Split('/');
            string rootName = items[items.Length - 1];
            // Removes the leaf name and its preceding slash: "/A/B/C" (length 6) minus 2
            // characters gives "/A/B".
            string newPath = strPath.Substring(0, strPath.Length - (rootName.Length + 1));
            // A parent of length 0 or 1 is the root and is not checked on its own.
            if (newPath.Length > 1)
                ret = CheckFolderExist(newPath);
            // The && short-circuits, so once an ancestor is missing no FindItems call is made for
            // the leaf.
            ret = ret && CheckExist(ItemTypeEnum.Folder, newPath, rootName ); 
            return ret;
        }

        /// <summary>
        /// Checker om en rapport findes
        /// </summary>
        /// <param name="path">Stien til rapporten som skal checkes (fuldt path til rapporten)</param>
        /// <returns>Resultat til kontrol af forekomst af rapporten</returns>
        public bool CheckReportExist(string path)
        {
            // Same upward walk as CheckFolderExist(string): every ancestor must exist as a folder
            // and the last segment must exist as a report. For "/A/Sales", folder "/A" is checked
            // first, then report "Sales" in "/A".
            bool ret = true;
            string strPath;
            if (path == "")
                return true;
            strPath = (!path.StartsWith("/") ? "/" : "") + path;
            string[] items = strPath.Split('/');
            string rootName = items[items.Length - 1];
            string newPath = strPath.Substring(0, strPath.Length - (rootName.Length + 1));
            // Only ancestors are checked as folders; the leaf goes to the two-argument overload as
            // a report.
            if (newPath.Length > 1)
                ret = CheckFolderExist(newPath);
            ret = ret && CheckReportExist(newPath, rootName );
            return ret;
        }

        /// <summary>
        /// Checker om en rapport findes
        /// </summary>
        /// <param name="path">Mappen hvori rapporten kunne findes</param>
        /// <param name="name">Navnet på rapporten</param>
        /// <returns>Resultat til kontrol af forekomst af rapporten</returns>
        public bool CheckReportExist(string path, string name)
        {
            // Delegates with the Report type. CheckExist adds the leading slash and the joining
            // slash, so path may be relative-looking such as "A".
            return CheckExist(ItemTypeEnum.Report, path, name );
        }

        /// <summary>
        /// Checker om et objekt findes
        /// </summary>
        /// <param name="path">Stien til objektet som skal checkes (fuldt path til objektet)</param>
        /// <returns>Resultat til kontrol af forekomst af objektet</returns>
        public bool CheckItemExist(string path)
        {
            // Same upward walk, but the leaf is checked through CheckItemExist(path, name), which
            // tests for the Resource type. A report, folder or data source at that path therefore
            // gives false. DeleteItem relies on this check before deleting.
            bool ret = true;
            string strPath;
            if (path == "")
                return true;
            strPath = (!path.StartsWith("/") ? "/" : "") + path;
            string[] items = strPath.Split('/');
            string rootName = items[items.Length - 1];
            string newPath = strPath.Substring(0, strPath.Length - (rootName.Length + 1));
            if (newPath.Length > 1)
                ret = CheckFolderExist(newPath);
            ret = ret && CheckItemExist(newPath, rootName ); 
            return ret;
        }

        /// <summary>
        /// Checker om et objekt findes
        /// </summary>
        /// <param name="path">Mappen hvori objektet kunne findes</param>
        /// <param name="name">Navnet på objektet</param>
        /// <returns>Resultat til kontrol af forekomst af objektet</returns>
        public bool CheckItemExist(string path, string name)
        {
            // Only Resource items match here; other catalog types with the same path are not
            // counted.
            return CheckExist(ItemTypeEnum.Resource, path, name);
        }

        /// <summary>
        /// Points one named data source of an item at a shared data source. It reads the item's
        /// full data source list, swaps in a new reference for every entry whose Name equals name,
        /// and writes the whole list back. Entries with other names are kept unchanged. If no entry
        /// matches, the list is written back as it was read.
        /// </summary>
        public void SetDataSourceReference(string path, string dataSourcePath, string name)
        {
            ZenraRel.ReportService.DataSourceReference dataSourceReference = new ZenraRel.ReportService.DataSourceReference();
            // The shared data source path is resolved against the current _path, just like the
            // item path below.
            dataSourceReference.Reference = URLPathCombine(_path,dataSourcePath);
            ZenraRel.ReportService.DataSource dataSource = new ZenraRel.ReportService.DataSource();
            // The read uses URLPath(path) and the write uses URLPathCombine(_path, path), which
            // give the same address, so the list goes back to the item it came from.
            ZenraRel.ReportService.DataSource[] dataSource2 = _rs.GetItemDataSources(URLPath(path));
            dataSource.Item = dataSourceReference;
            dataSource.Name = name;
            // Every entry with a matching name is replaced by the same DataSource instance.
            for (int i = 0; i < dataSource2.Length; i++)
            {
                if (dataSource2[i].Name == name)
                {
                    dataSource2[i] = dataSource;
                }
            }
            // Only the write sits in the try. A failure in GetItemDataSources propagates without
            // the console output below.
            try
            {
                string fileName = URLPathCombine(_path, path);
                _rs.SetItemDataSources(fileName, dataSource2);
            }
            catch (SoapException e)
            {
                // Prints the inputs and the SOAP fault detail to the console, then rethrows so the
                // caller still sees the failure.
                System.Console.WriteLine(path);
                System.Console.WriteLine(dataSourcePath);
                System.Console.WriteLine(name);
                System.Console.WriteLine(e.Detail.OuterXml);
                throw e;
            }
        }

        /// <summary>
        /// Two-reference variant of SetDataSourceReference: entries named name get the first
        /// reference and entries named name2 get the second, in one read and one write of the
        /// item's list.
        /// </summary>
        public void SetDataSourceReference(string path, string dataSourcePath, string name, string dataSourcePath2, string name2)
        {
            ZenraRel.ReportService.DataSourceReference dataSourceReference = new ZenraRel.ReportService.DataSourceReference();
            ZenraRel.ReportService.DataSourceReference dataSourceReference2 = new ZenraRel.ReportService.DataSourceReference();
            dataSourceReference.Reference = URLPathCombine(_path, dataSourcePath);
            dataSourceReference2.Reference = URLPathCombine(_path, dataSourcePath2);
            ZenraRel.ReportService.DataSource dataSource = new ZenraRel.ReportService.DataSource();
            ZenraRel.ReportService.DataSource dataSource3 = new ZenraRel.ReportService.DataSource();
            ZenraRel.ReportService.DataSource[] dataSource2 = _rs.GetItemDataSources(URLPath(path));
            dataSource.Item = dataSourceReference;
            dataSource.Name = name;
            dataSource3.Item = dataSourceReference2;
            dataSource3.Name = name2;
            // Both checks run on each entry in order. If name equals name2, the entry is first
            // replaced by dataSource and then matches again and is replaced by dataSource3, so the
            // second reference wins.
            for (int i = 0; i < dataSource2.Length; i++)
            {
                if (dataSource2[i].Name == name)
                {
                    dataSource2[i] = dataSource;
                }
                if (dataSource2[i].Name == name2)
                {
                    dataSource2[i] = dataSource3;
                }
            }
            // Only the write is guarded. On a SOAP fault the console shows path, the first data
            // source path and the first name, then the exception is rethrown.
            try
            {
                string fileName = URLPathCombine(_path, path);
                _rs.SetItemDataSources(fileName, dataSource2);
            }
            catch (SoapException e)
            {
                System.Console.WriteLine(path);
                System.Console.WriteLine(dataSourcePath);
                System.Console.WriteLine(name);
                System.Console.WriteLine(e.Detail.OuterXml);
                throw e;
            }
        }

        /// <summary>
        /// The path is used as an absolute path, not resolved against _path; only a missing leading
        /// slash is added. There is no existence check, so a missing folder surfaces as a SOAP
        /// exception from the server.
        /// </summary>
        public void DeleteFolder(string path)
        { 
            _rs.DeleteItem( (path.StartsWith("/") ? "" : "/") + path);
        }
        
        /// <summary>
        /// Resolves path against _path and deletes it only when CheckItemExist finds a Resource
        /// there. Any other item type, or a missing item, makes this a silent no-op.
        /// </summary>
        public void DeleteItem(string path)
        {
            string fileName = URLPath(path);
            if (CheckItemExist(fileName))
            {
                // Adds a leading slash when URLPath produced a path without one, for example when
                // _path is empty.
                _rs.DeleteItem((fileName.StartsWith("/") ? "" : "/") + fileName);
            }
        }
        
        /// <summary>
        /// Joins name onto the resolved folder first: _path "/Reports", path "Images", name
        /// "logo.png" gives "/Reports/Images/logo.png".
        /// </summary>
        public void DeleteItem(string path, string name)
        {
            string fileName = URLPathCombine(URLPath(path), name);
            if (CheckItemExist(fileName))
            {
                _rs.DeleteItem((fileName.StartsWith("/") ? "" : "/") + fileName);
            }
        }

        /// <summary>
        /// Report counterpart of DeleteItem: resolves against _path, checks every ancestor folder
        /// and the report itself, and deletes only if all exist.
        /// </summary>
        public void DeleteReport(string path)
        {
            string fileName = URLPath(path);
            if (CheckReportExist(fileName))
            {
                _rs.DeleteItem((fileName.StartsWith("/") ? "" : "/") + fileName);
            }
        }
        /// <summary>
        /// Folder-plus-name variant; the combined path goes through the same report existence walk
        /// before deletion.
        /// </summary>
        public void DeleteReport(string path, string name)
        {
            string fileName = URLPathCombine(URLPath(path), name);
            if (CheckReportExist(fileName))
            {
                _rs.DeleteItem((fileName.StartsWith("/") ? "" : "/") + fileName);
            }
        }

        /// <summary>
        /// Both paths go to the server unchanged, so they must be absolute catalog paths. Failures
        /// are logged and swallowed, so the caller cannot tell whether the move happened.
        /// </summary>
        public void MoveReport(string path, string newPath)
        {
            try
            {
                _rs.MoveItem(path, newPath);
            }
            catch (SoapException e)
            {
                System.Console.WriteLine(e.Detail.OuterXml);
                ExceptionLogging.Log(e);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
            }
        }

        /// <summary>
        /// Relative-path front end: resolves path against _path before reading the policies.
        /// </summary>
        public Policy[] ReadPolicies(string path, out bool inheritParent)
        {
            return RootReadPolicies(URLPath(path), out inheritParent);
        }
        /// <summary>
        /// Reads the item's policies from an absolute path. On any failure it logs and returns null
        /// with inheritParent left false, so callers must allow a null array.
        /// </summary>
        public Policy[] RootReadPolicies(string path, out bool inheritParent)
        {
            Policy[] policies = null;
            inheritParent = false;

            try
            {
                policies = _rs.GetPolicies(path, out inheritParent);
            }
            catch (SoapException e)
            {
                System.Console.WriteLine(e.Detail.OuterXml);
                ExceptionLogging.Log(e);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
            }
            return policies;
        }

        /// <summary>
        /// Reads the server-wide system policies. Returns null after logging if the call fails.
        /// </summary>
        public Policy[] ReadSystemPolicies(
                                   )
        {
            Policy[] policies = null;
            
            try
            {
                policies = _rs.GetSystemPolicies();
            }
            catch (SoapException e)
            {
                System.Console.WriteLine(e.Detail.OuterXml);
                ExceptionLogging.Log(e);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
            }
            return policies;
        }

        /// <summary>
        /// Replaces the complete system policy list with the given array. Errors are logged and not
        /// rethrown.
        /// </summary>
        public void WriteSystemPolicies(Policy[] policies
                                        )
        {
            try
            {
                _rs.SetSystemPolicies(policies);
            }
            catch (SoapException e)
            {
                System.Console.WriteLine(e.Detail.OuterXml);
                ExceptionLogging.Log(e);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
            }
        }
        
        /// <summary>
        /// Applies policies to an absolute path. If the caller does not want inheritance, or
        /// supplies at least one policy, the given policies are written with SetPolicies. Only when
        /// inheritance is wanted and no policies are given does the item switch back to its
        /// parent's security. Errors are logged and swallowed.
        /// </summary>
        public void RootWritePolicies(string path
                                                        , Policy[] policies
                                                        , bool inheritParent)
        {
            try
            {
                // Truth table: inheritParent false always writes the array, even a null or empty
                // one. inheritParent true with a non-empty array also writes it. Only
                // inheritParent true with null or empty reaches the else branch.
                if (!inheritParent || (policies != null && policies.Length > 0))
                    _rs.SetPolicies(path, policies);
                else
                {
                    // kontrollerer lige rettigheder i parent (for at undgå fejl ved InheritParentSecurity)
                    bool inh;
                    // Only the out flag is used; the returned array is discarded. If this read
                    // fails, inh stays false and InheritParentSecurity is still attempted.
                    RootReadPolicies(path, out inh);
                    if (!inh)
                        _rs.InheritParentSecurity(path);
                }
            }
            catch (SoapException e)
            {
                System.Console.WriteLine(e.Detail.OuterXml);
                ExceptionLogging.Log(e);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
            }
        }

        /// <summary>
        /// Relative-path front end that resolves path against _path and delegates to
        /// RootWritePolicies.
        /// </summary>
        public void WritePolicies(string path
                                                        , Policy[] policies
                                                        , bool inheritParent)
        {
            RootWritePolicies(URLPath(path), policies, inheritParent);
        }

        /// <summary>
        /// Uses path as given, without combining it with _path, so it must be an absolute catalog
        /// path. Returns the RDL bytes, or null after logging if the call fails.
        /// </summary>
        public byte[] ReadReport(string path)
        {
            byte[] definition = null;
            string fileName = path;
            try
            {
                definition = _rs.GetReportDefinition(fileName);
            }
            catch (SoapException e)
            {
                System.Console.WriteLine(e.Detail.OuterXml);
                ExceptionLogging.Log(e);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
            }
            return definition;
        }

        /// <summary>
        /// Resolves path against _path and fetches the item's properties. On a SOAP fault only the
        /// inner XML of the fault detail is logged, and null is returned.
        /// </summary>
        public Property[] ReadProperties(string path)
        {
            string fileName = URLPath(path);
            Property[] ret = null;
            try
            {
                ret = _rs.GetProperties(fileName, null);
            }
            catch (SoapException e)
            {
                // Only the SOAP detail's inner XML is logged here, not the exception itself.
                ExceptionLogging.Log(e.Detail.InnerXml.ToString());
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
            }
            return ret;
        }

        /// <summary>
        /// Joins folder and name without _path, so absolutePath must already be absolute.
        /// </summary>
        public DataSourceDefinition ReadDataSource(string absolutePath, string name)
        {
            string fileName = URLPathCombine(absolutePath, name);
            return ReadDataSource(fileName);
        }

        /// <summary>
        /// Returns the data source definition at an absolute path, or null after logging if the
        /// call fails.
        /// </summary>
        public DataSourceDefinition ReadDataSource(string absolutePath)
        {
            string fileName = absolutePath;
            DataSourceDefinition definition = null;
            try
            {
                definition = _rs.GetDataSourceContents(fileName);
            }
            catch (SoapException e)
            {
                System.Console.WriteLine(e.Detail.OuterXml);
                ExceptionLogging.Log(e);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
            }
            return definition;
        }

        /// <summary>
        /// Folder and name are joined with URLPathCombine but not resolved against _path.
        /// CopyReport reads its source through this overload.
        /// </summary>
        public byte[] ReadReport(string path, string name)
        {
            string fileName = URLPathCombine(path, name);
            return ReadReport(fileName);
        }

        /// <summary>
        /// Roles that apply at system scope. SetSystemWideRole searches this list for the role it
        /// grants.
        /// </summary>
        public Role[] ListSystemRoles()
        {
            return _rs.ListRoles(SecurityScopeEnum.System);
        }

        /// <summary>
        /// All roles on the server, system and item scoped together.
        /// </summary>
        public Role[] ListRoles()
        {
            return _rs.ListRoles(SecurityScopeEnum.All);
        }

        /// <summary>
        /// Returns only the role's description from GetRoleProperties; server errors propagate to
        /// the caller.
        /// </summary>
        public string GetRoleDescription(string name)
        {
            string description = null;
            _rs.GetRoleProperties(name, out description);
            return description;
        }

        /// <summary>
        /// Prepares subscription match data for reuse. Match data found in _scheduleList is a
        /// shared schedule ID and is returned unchanged. Anything else is parsed as a
        /// ScheduleDefinition, and if its start time is not in the future, the start is moved
        /// forward before the definition is serialized again. A start still in the future returns
        /// the original text untouched.
        /// </summary>
        public string FixMatchData(string matchData)
        {
            string ret = matchData;
            // Exact string comparison against the IDs cached by the last successful Connect; an
            // empty list sends every value down the XML path.
            if (!_scheduleList.Contains(matchData))
            {
                // Local time from DateTime.Now is compared directly with the deserialized
                // StartDateTime.
                DateTime stamp = DateTime.Now;
                // ReadConfig is strict: any unknown element or attribute throws. Match data that
                // is neither a cached ID nor valid schedule XML makes this method throw.
                ScheduleDefinition item = (ScheduleDefinition)this.ReadConfig(typeof(ScheduleDefinition), matchData);
                if (item.StartDateTime <= stamp)
                {
                    DateTime startDateTime = item.StartDateTime;
                    // The recurrence pattern sits in item.Item, and its runtime type picks how the
                    // start time is moved forward.
                    if (typeof(MinuteRecurrence).IsAssignableFrom(item.Item.GetType()))
                    {
                        MinuteRecurrence mr = (MinuteRecurrence)item.Item;
                        // Steps in whole intervals until the start is not before now, so the time
                        // of day stays on the original grid. For example, a start 40 minutes in
                        // the past with a 15-minute interval advances three times and lands 5
                        // minutes in the future. The interval must be positive for this loop to
                        // end.
                        while (startDateTime < stamp)
                            startDateTime = startDateTime.AddMinutes(mr.MinutesInterval);
                        item.StartDateTime = startDateTime;
                    }
                    else if (typeof(DailyRecurrence).IsAssignableFrom(item.Item.GetType()))
                    {
                        DailyRecurrence mr = (DailyRecurrence)item.Item;
                        // Same stepping in whole days: a start 3 days back with DaysInterval 2
                        // advances twice and lands 1 day ahead, at the original time of day.
                        while (startDateTime < stamp)
                            startDateTime = startDateTime.AddDays(mr.DaysInterval);
                        item.StartDateTime = startDateTime;
                    }
                    else if (typeof(WeeklyRecurrence).IsAssignableFrom(item.Item.GetType()))
                    {
                        var mr = (WeeklyRecurrence)item.Item;
                        // Weeks are stepped only when the interval flag is set. Without it the
                        // start is left unchanged, which can still be in the past when serialized.
                        if (mr.WeeksIntervalSpecified)
                        {
                            while (startDateTime < stamp)
                                startDateTime = startDateTime.AddDays(7 * mr.WeeksInterval);
                        }
                        item.StartDateTime = startDateTime;
                    }
                    else if (typeof(MonthlyRecurrence).IsAssignableFrom(item.Item.GetType()))
                    {
                        // Monthly patterns are not stepped; the start jumps to the current moment
                        // instead.
                        startDateTime = stamp;
                    }
                    else if (typeof(MonthlyDOWRecurrence).IsAssignableFrom(item.Item.GetType()))
                    {
                        startDateTime = stamp;
                    }
                    else
                    {
                        // Any other recurrence type is treated like the monthly ones and starts
                        // now.
                        startDateTime = stamp;
                    }
                    // One assignment after the branches covers every pattern, including those that
                    // did not set the start inside their own branch.
                    item.StartDateTime = startDateTime;
                    // The generic type is inferred as ScheduleDefinition, so the XML uses that
                    // type's serialization rather than the runtime type of the object.
                    ret = Serialize(item);
                    // Writes the lengths of the original and rewritten match data to the console.
                    System.Console.WriteLine(matchData.Length);
                    System.Console.WriteLine(ret.Length);
                }
            }
            return ret;
        }

        /// <summary>
        /// Serializes value to an XML string with XmlSerializer for the static type T, not the
        /// runtime type, so a derived object passed as its base type is written as the base.
        /// Returns null for a null value.
        /// </summary>
        public static string Serialize<T>(T value)
        {
            string strReturn = null;

            //Nothing to serialize, return nothing.
            if (value != null && !(value == null))
            {
                //Serialize the object.
                XmlSerializer serializerObj = new XmlSerializer(typeof(T));
                // No indentation and an XML declaration at the top; the output is a single line of
                // XML.
                XmlWriterSettings settingsObj = new XmlWriterSettings();
                settingsObj.Encoding = new UnicodeEncoding(false, false);
                settingsObj.Indent = false;
                settingsObj.OmitXmlDeclaration = false;

                //Use a StringWriter as our backing store.
                using (StringWriter strWriter = new StringWriter())
                {
                    //Serialize the object into our XML writer.
                    using (XmlWriter xmlWriter = XmlWriter.Create(strWriter, settingsObj))
                    {
                        // The XmlWriter is disposed before the StringWriter is read, so all
                        // buffered output is flushed into it first.
                        serializerObj.Serialize(xmlWriter, value);
                    }
                    //Store the written XML string.
                    strReturn = strWriter.ToString();
                }
            }
            return strReturn;
        }

        /// <summary>
        /// Describilizes the schedule
        /// </summary>
        /// <param name="configType">Typen der describiliserer</param>
        /// <param name="xmlString">Text der skal describilliseres</param>
        /// <returns>Ret. object</returns>
        protected object ReadConfig(System.Type configType,
                                    string xmlString)
        {
            // No DTDs or external entities are resolved
            XmlTextReader xmlTextReader = new XmlTextReader(new StringReader(xmlString));
            xmlTextReader.DtdProcessing = DtdProcessing.Ignore;
            xmlTextReader.XmlResolver = null;
            XmlSerializer serializer = new XmlSerializer(configType);
            // These handlers make deserialization strict: any element or attribute that configType
            // does not map causes an exception and aborts the whole read instead of being skipped.
            serializer.UnknownNode += new XmlNodeEventHandler(serializer_UnknownNode);
            serializer.UnknownAttribute += new XmlAttributeEventHandler(serializer_UnknownAttribute);
            // Returns an object of configType; callers cast it, as FixMatchData does for
            // ScheduleDefinition.
            object res = serializer.Deserialize(xmlTextReader);

            xmlTextReader.Close();
            return res;
        }
        /// <summary>
        /// Håndterer unkown node om der er en i xml
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event argumentet</param>
        private void serializer_UnknownNode(object sender,
                                            XmlNodeEventArgs e)
        {
            // Writes the unexpected node's name and text to the output, then throws to abort the
            // deserialization.
            Functions.Writeline("Unknown Node:" + e.Name + "\t" + e.Text);
            throw new GARRORIO.Common.Exceptions.FormatException("Unknown Node:" + e.Name + "\t" + e.Text);
        }

        /// <summary>
        /// Håndterer unkown attribute om der er en i xml
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event argumentet</param>
        private void serializer_UnknownAttribute(object sender, 
                                                XmlAttributeEventArgs e)
        {
                        System.Xml.XmlAttribute attr = e.Attr;
                        // Writes the unexpected attribute as name='value', then throws to abort
                        // the deserialization.
                        Functions.Writeline("Unknown attribute " + attr.Name + "='" + attr.Value + "'");
                        throw new GARRORIO.Common.Exceptions.FormatException("Unknown attribute " + attr.Name + "='" + attr.Value + "'");
        }
    
        /// <summary>
        /// Publishes RDL bytes as report name in the folder URLPath(path), overwriting any existing
        /// report, and returns the server's warnings. On any failure the exception is logged, the
        /// definition is dumped to C:\temp\ under "_" plus the report name plus ".rdl", and the
        /// exception is rethrown.
        /// </summary>
        public Warning[] WriteReport(Byte[] reportDefinition, string name
                                                    , string path, string description, string hidden)
        {
            Warning[] warnings = null;
            string fileName = URLPath(path);
            try
            {
                // Two properties go with the report: Description and Hidden. Hidden is passed as
                // text, so callers use values like "True".
                Property[] Properties = new Property[2];
                Properties[0] = CreateDescriptionProperty(description);
                Properties[1] = CreateHiddenProperty(hidden);
                warnings = _rs.CreateReport(name, fileName, true, reportDefinition, Properties);
                
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
                // The dump needs the C:\temp folder to exist. If this write throws, its exception
                // leaves the method instead of the original one.
                File.WriteAllBytes(Path.Combine(@"C:\temp\", "_" + name + ".rdl"), reportDefinition);
                throw e;
            }
            return warnings;
        }

        /// <summary>
        /// Maps a file name's extension to a MIME type through a fixed table, and asks the registry
        /// when the extension is not listed. The lookup ignores case because the extension is
        /// lowercased first. Returns null when neither source knows the extension. WriteResource
        /// uses it to label uploaded resources.
        /// </summary>
        private static String MimeType(String strFileName)
        {
            String MimeType = null;
            // GetExtension keeps the leading dot, so "Logo.PNG" yields ".png", matching the case
            // labels. A null file name throws here.
            String ext = Path.GetExtension(strFileName).ToLower();
            switch (ext)
            {
                // Entries are ordered alphabetically by extension, and several extensions share
                // one type; for example, .jpg, .jpeg, .jpe and .jfif all give image/jpeg.
                case ".3dm":
                    MimeType = "x-world/x-3dmf";
                    break;
                case ".3dmf":
                    MimeType = "x-world/x-3dmf";
                    break;
                case ".a":
                    MimeType = "application/octet-stream";
                    break;
                case ".aab":
                    MimeType = "application/x-authorware-bin";
                    break;
                case ".aam":
                    MimeType = "application/x-authorware-map";
                    break;
                case ".aas":
                    MimeType = "application/x-authorware-seg";
                    break;
                case ".abc":
                    MimeType = "text/vnd.abc";
                    break;
                case ".acgi":
                    MimeType = "text/html";
                    break;
                case ".afl":
                    MimeType = "video/animaflex";
                    break;
                case ".ai":
                    MimeType = "application/postscript";
                    break;
                case ".aif":
                    MimeType = "audio/aiff";
                    break;
                case ".aifc":
                    MimeType = "audio/aiff";
                    break;
                case ".aiff":
                    MimeType = "audio/aiff";
                    break;
                case ".aim":
                    MimeType = "application/x-aim";
                    break;
                case ".aip":
                    MimeType = "text/x-audiosoft-intra";
                    break;
                case ".ani":
                    MimeType = "application/x-navi-animation";
                    break;
                case ".aos":
                    MimeType = "application/x-nokia-9000-communicator-add-on-software";
                    break;
                case ".aps":
                    MimeType = "application/mime";
                    break;
                case ".arc":
                    MimeType = "application/octet-stream";
                    break;
                case ".arj":
                    MimeType = "application/arj";
                    break;
                case ".art":
                    MimeType = "image/x-jg";
                    break;
                case ".asf":
                    MimeType = "video/x-ms-asf";
                    break;
                case ".asm":
                    MimeType = "text/x-asm";
                    break;
                case ".asp":
                    MimeType = "text/asp";
                    break;
                case ".asx":
                    MimeType = "video/x-ms-asf";
                    break;
                case ".au":
                    MimeType = "audio/basic";
                    break;
                case ".avi":
                    MimeType = "video/avi";
                    break;
                case ".avs":
                    MimeType = "video/avs-video";
                    break;
                case ".bcpio":
                    MimeType = "application/x-bcpio";
                    break;
                case ".bin":
                    MimeType = "application/octet-stream";
                    break;
                case ".bm":
                    MimeType = "image/bmp";
                    break;
                case ".bmp":
                    MimeType = "image/bmp";
                    break;
                case ".boo":
                    MimeType = "application/book";
                    break;
                case ".book":
                    MimeType = "application/book";
                    break;
                case ".boz":
                    MimeType = "application/x-bzip2";
                    break;
                case ".bsh":
                    MimeType = "application/x-bsh";
                    break;
                case ".bz":
                    MimeType = "application/x-bzip";
                    break;
                case ".bz2":
                    MimeType = "application/x-bzip2";
                    break;
                case ".c":
                    MimeType = "text/plain";
                    break;
                case ".c++":
                    MimeType = "text/plain";
                    break;
                case ".cat":
                    MimeType = "application/vnd.ms-pki.seccat";
                    break;
                case ".cc":
                    MimeType = "text/plain";
                    break;
                case ".ccad":
                    MimeType = "application/clariscad";
                    break;
                case ".cco":
                    MimeType = "application/x-cocoa";
                    break;
                case ".cdf":
                    MimeType = "application/cdf";
                    break;
                case ".cer":
                    MimeType = "application/pkix-cert";
                    break;
                case ".cha":
                    MimeType = "application/x-chat";
                    break;
                case ".chat":
                    MimeType = "application/x-chat";
                    break;
                case ".class":
                    MimeType = "application/java";
                    break;
                case ".com":
                    MimeType = "application/octet-stream";
                    break;
                case ".conf":
                    MimeType = "text/plain";
                    break;
                case ".cpio":
                    MimeType = "application/x-cpio";
                    break;
                case ".cpp":
                    MimeType = "text/x-c";
                    break;
                case ".cpt":
                    MimeType = "application/x-cpt";
                    break;
                case ".crl":
                    MimeType = "application/pkcs-crl";
                    break;
                case ".crt":
                    MimeType = "application/pkix-cert";
                    break;
                case ".csh":
                    MimeType = "application/x-csh";
                    break;
                case ".css":
                    MimeType = "text/css";
                    break;
                case ".cxx":
                    MimeType = "text/plain";
                    break;
                case ".dcr":
                    MimeType = "application/x-director";
                    break;
                case ".deepv":
                    MimeType = "application/x-deepv";
                    break;
                case ".def":
                    MimeType = "text/plain";
                    break;
                case ".der":
                    MimeType = "application/x-x509-ca-cert";
                    break;
                case ".dif":
                    MimeType = "video/x-dv";
                    break;
                case ".dir":
                    MimeType = "application/x-director";
                    break;
                case ".dl":
                    MimeType = "video/dl";
                    break;
                case ".doc":
                    MimeType = "application/msword";
                    break;
                case ".dot":
                    MimeType = "application/msword";
                    break;
                case ".dp":
                    MimeType = "application/commonground";
                    break;
                case ".drw":
                    MimeType = "application/drafting";
                    break;
                case ".dump":
                    MimeType = "application/octet-stream";
                    break;
                case ".dv":
                    MimeType = "video/x-dv";
                    break;
                case ".dvi":
                    MimeType = "application/x-dvi";
                    break;
                case ".dwf":
                    MimeType = "model/vnd.dwf";
                    break;
                case ".dwg":
                    MimeType = "image/vnd.dwg";
                    break;
                case ".dxf":
                    MimeType = "image/vnd.dwg";
                    break;
                case ".dxr":
                    MimeType = "application/x-director";
                    break;
                case ".el":
                    MimeType = "text/x-script.elisp";
                    break;
                case ".elc":
                    MimeType = "application/x-elc";
                    break;
                case ".env":
                    MimeType = "application/x-envoy";
                    break;
                case ".eps":
                    MimeType = "application/postscript";
                    break;
                case ".es":
                    MimeType = "application/x-esrehber";
                    break;
                case ".etx":
                    MimeType = "text/x-setext";
                    break;
                case ".evy":
                    MimeType = "application/envoy";
                    break;
                case ".exe":
                    MimeType = "application/octet-stream";
                    break;
                case ".f":
                    MimeType = "text/plain";
                    break;
                case ".f77":
                    MimeType = "text/x-fortran";
                    break;
                case ".f90":
                    MimeType = "text/plain";
                    break;
                case ".fdf":
                    MimeType = "application/vnd.fdf";
                    break;
                case ".fif":
                    MimeType = "image/fif";
                    break;
                case ".fli":
                    MimeType = "video/fli";
                    break;
                case ".flo":
                    MimeType = "image/florian";
                    break;
                case ".flx":
                    MimeType = "text/vnd.fmi.flexstor";
                    break;
                case ".fmf":
                    MimeType = "video/x-atomic3d-feature";
                    break;
                case ".for":
                    MimeType = "text/x-fortran";
                    break;
                case ".fpx":
                    MimeType = "image/vnd.fpx";
                    break;
                case ".frl":
                    MimeType = "application/freeloader";
                    break;
                case ".funk":
                    MimeType = "audio/make";
                    break;
                case ".g":
                    MimeType = "text/plain";
                    break;
                case ".g3":
                    MimeType = "image/g3fax";
                    break;
                case ".gif":
                    MimeType = "image/gif";
                    break;
                case ".gl":
                    MimeType = "video/gl";
                    break;
                case ".gsd":
                    MimeType = "audio/x-gsm";
                    break;
                case ".gsm":
                    MimeType = "audio/x-gsm";
                    break;
                case ".gsp":
                    MimeType = "application/x-gsp";
                    break;
                case ".gss":
                    MimeType = "application/x-gss";
                    break;
                case ".gtar":
                    MimeType = "application/x-gtar";
                    break;
                case ".gz":
                    MimeType = "application/x-gzip";
                    break;
                case ".gzip":
                    MimeType = "application/x-gzip";
                    break;
                case ".h":
                    MimeType = "text/plain";
                    break;
                case ".hdf":
                    MimeType = "application/x-hdf";
                    break;
                case ".help":
                    MimeType = "application/x-helpfile";
                    break;
                case ".hgl":
                    MimeType = "application/vnd.hp-hpgl";
                    break;
                case ".hh":
                    MimeType = "text/plain";
                    break;
                case ".hlb":
                    MimeType = "text/x-script";
                    break;
                case ".hlp":
                    MimeType = "application/hlp";
                    break;
                case ".hpg":
                    MimeType = "application/vnd.hp-hpgl";
                    break;
                case ".hpgl":
                    MimeType = "application/vnd.hp-hpgl";
                    break;
                case ".hqx":
                    MimeType = "application/binhex";
                    break;
                case ".hta":
                    MimeType = "application/hta";
                    break;
                case ".htc":
                    MimeType = "text/x-component";
                    break;
                case ".htm":
                    MimeType = "text/html";
                    break;
                case ".html":
                    MimeType = "text/html";
                    break;
                case ".htmls":
                    MimeType = "text/html";
                    break;
                case ".htt":
                    MimeType = "text/webviewhtml";
                    break;
                case ".htx":
                    MimeType = "text/html";
                    break;
                case ".ice":
                    MimeType = "x-conference/x-cooltalk";
                    break;
                case ".ico":
                    MimeType = "image/x-icon";
                    break;
                case ".idc":
                    MimeType = "text/plain";
                    break;
                case ".ief":
                    MimeType = "image/ief";
                    break;
                case ".iefs":
                    MimeType = "image/ief";
                    break;
                case ".iges":
                    MimeType = "application/iges";
                    break;
                case ".igs":
                    MimeType = "application/iges";
                    break;
                case ".ima":
                    MimeType = "application/x-ima";
                    break;
                case ".imap":
                    MimeType = "application/x-httpd-imap";
                    break;
                case ".inf":
                    MimeType = "application/inf";
                    break;
                case ".ins":
                    MimeType = "application/x-internett-signup";
                    break;
                case ".ip":
                    MimeType = "application/x-ip2";
                    break;
                case ".isu":
                    MimeType = "video/x-isvideo";
                    break;
                case ".it":
                    MimeType = "audio/it";
                    break;
                case ".iv":
                    MimeType = "application/x-inventor";
                    break;
                case ".ivr":
                    MimeType = "i-world/i-vrml";
                    break;
                case ".ivy":
                    MimeType = "application/x-livescreen";
                    break;
                case ".jam":
                    MimeType = "audio/x-jam";
                    break;
                case ".jav":
                    MimeType = "text/plain";
                    break;
                case ".java":
                    MimeType = "text/plain";
                    break;
                case ".jcm":
                    MimeType = "application/x-java-commerce";
                    break;
                case ".jfif":
                    MimeType = "image/jpeg";
                    break;
                case ".jfif-tbnl":
                    MimeType = "image/jpeg";
                    break;
                case ".jpe":
                    MimeType = "image/jpeg";
                    break;
                case ".jpeg":
                    MimeType = "image/jpeg";
                    break;
                // Reached for any casing of the extension, such as "photo.JPG", because the switch
                // value was lowercased.
                case ".jpg":
                    MimeType = "image/jpeg";
                    break;
                case ".jps":
                    MimeType = "image/x-jps";
                    break;
                case ".js":
                    MimeType = "application/x-javascript";
                    break;
                case ".jut":
                    MimeType = "image/jutvision";
                    break;
                case ".kar":
                    MimeType = "audio/midi";
                    break;
                case ".ksh":
                    MimeType = "application/x-ksh";
                    break;
                case ".la":
                    MimeType = "audio/nspaudio";
                    break;
                case ".lam":
                    MimeType = "audio/x-liveaudio";
                    break;
                case ".latex":
                    MimeType = "application/x-latex";
                    break;
                case ".lha":
                    MimeType = "application/octet-stream";
                    break;
                case ".lhx":
                    MimeType = "application/octet-stream";
                    break;
                case ".list":
                    MimeType = "text/plain";
                    break;
                case ".lma":
                    MimeType = "audio/nspaudio";
                    break;
                case ".log":
                    MimeType = "text/plain";
                    break;
                case ".lsp":
                    MimeType = "application/x-lisp";
                    break;
                case ".lst":
                    MimeType = "text/plain";
                    break;
                case ".lsx":
                    MimeType = "text/x-la-asf";
                    break;
                case ".ltx":
                    MimeType = "application/x-latex";
                    break;
                case ".lzh":
                    MimeType = "application/octet-stream";
                    break;
                case ".lzx":
                    MimeType = "application/octet-stream";
                    break;
                case ".m":
                    MimeType = "text/plain";
                    break;
                case ".m1v":
                    MimeType = "video/mpeg";
                    break;
                case ".m2a":
                    MimeType = "audio/mpeg";
                    break;
                case ".m2v":
                    MimeType = "video/mpeg";
                    break;
                case ".m3u":
                    MimeType = "audio/x-mpequrl";
                    break;
                case ".man":
                    MimeType = "application/x-troff-man";
                    break;
                case ".map":
                    MimeType = "application/x-navimap";
                    break;
                case ".mar":
                    MimeType = "text/plain";
                    break;
                case ".mbd":
                    MimeType = "application/mbedlet";
                    break;
                case ".mc$":
                    MimeType = "application/x-magic-cap-package-1.0";
                    break;
                case ".mcd":
                    MimeType = "application/mcad";
                    break;
                case ".mcf":
                    MimeType = "text/mcf";
                    break;
                case ".mcp":
                    MimeType = "application/netmc";
                    break;
                case ".me":
                    MimeType = "application/x-troff-me";
                    break;
                case ".mht":
                    MimeType = "message/rfc822";
                    break;
                case ".mhtml":
                    MimeType = "message/rfc822";
                    break;
                case ".mid":
                    MimeType = "audio/midi";
                    break;
                case ".midi":
                    MimeType = "audio/midi";
                    break;
                case ".mif":
                    MimeType = "application/x-mif";
                    break;
                case ".mime":
                    MimeType = "message/rfc822";
                    break;
                case ".mjf":
                    MimeType = "audio/x-vnd.audioexplosion.mjuicemediafile";
                    break;
                case ".mjpg":
                    MimeType = "video/x-motion-jpeg";
                    break;
                case ".mm":
                    MimeType = "application/base64";
                    break;
                case ".mme":
                    MimeType = "application/base64";
                    break;
                case ".mod":
                    MimeType = "audio/mod";
                    break;
                case ".moov":
                    MimeType = "video/quicktime";
                    break;
                case ".mov":
                    MimeType = "video/quicktime";
                    break;
                case ".movie":
                    MimeType = "video/x-sgi-movie";
                    break;
                case ".mp2":
                    MimeType = "audio/mpeg";
                    break;
                case ".mp3":
                    MimeType = "audio/mpeg";
                    break;
                case ".mpa":
                    MimeType = "audio/mpeg";
                    break;
                case ".mpc":
                    MimeType = "application/x-project";
                    break;
                case ".mpe":
                    MimeType = "video/mpeg";
                    break;
                case ".mpeg":
                    MimeType = "video/mpeg";
                    break;
                case ".mpg":
                    MimeType = "video/mpeg";
                    break;
                case ".mpga":
                    MimeType = "audio/mpeg";
                    break;
                case ".mpp":
                    MimeType = "application/vnd.ms-project";
                    break;
                case ".mpt":
                    MimeType = "application/vnd.ms-project";
                    break;
                case ".mpv":
                    MimeType = "application/vnd.ms-project";
                    break;
                case ".mpx":
                    MimeType = "application/vnd.ms-project";
                    break;
                case ".mrc":
                    MimeType = "application/marc";
                    break;
                case ".ms":
                    MimeType = "application/x-troff-ms";
                    break;
                case ".mv":
                    MimeType = "video/x-sgi-movie";
                    break;
                case ".my":
                    MimeType = "audio/make";
                    break;
                case ".mzz":
                    MimeType = "application/x-vnd.audioexplosion.mzz";
                    break;
                case ".nap":
                    MimeType = "image/naplps";
                    break;
                case ".naplps":
                    MimeType = "image/naplps";
                    break;
                case ".nc":
                    MimeType = "application/x-netcdf";
                    break;
                case ".ncm":
                    MimeType = "application/vnd.nokia.configuration-message";
                    break;
                case ".nif":
                    MimeType = "image/x-niff";
                    break;
                case ".niff":
                    MimeType = "image/x-niff";
                    break;
                case ".nix":
                    MimeType = "application/x-mix-transfer";
                    break;
                case ".nsc":
                    MimeType = "application/x-conference";
                    break;
                case ".nvd":
                    MimeType = "application/x-navidoc";
                    break;
                case ".o":
                    MimeType = "application/octet-stream";
                    break;
                case ".oda":
                    MimeType = "application/oda";
                    break;
                case ".omc":
                    MimeType = "application/x-omc";
                    break;
                case ".omcd":
                    MimeType = "application/x-omcdatamaker";
                    break;
                case ".omcr":
                    MimeType = "application/x-omcregerator";
                    break;
                case ".p":
                    MimeType = "text/x-pascal";
                    break;
                case ".p10":
                    MimeType = "application/pkcs10";
                    break;
                case ".p12":
                    MimeType = "application/pkcs-12";
                    break;
                case ".p7a":
                    MimeType = "application/x-pkcs7-signature";
                    break;
                case ".p7c":
                    MimeType = "application/pkcs7-mime";
                    break;
                case ".p7m":
                    MimeType = "application/pkcs7-mime";
                    break;
                case ".p7r":
                    MimeType = "application/x-pkcs7-certreqresp";
                    break;
                case ".p7s":
                    MimeType = "application/pkcs7-signature";
                    break;
                case ".part":
                    MimeType = "application/pro_eng";
                    break;
                case ".pas":
                    MimeType = "text/pascal";
                    break;
                case ".pbm":
                    MimeType = "image/x-portable-bitmap";
                    break;
                case ".pcl":
                    MimeType = "application/vnd.hp-pcl";
                    break;
                case ".pct":
                    MimeType = "image/x-pict";
                    break;
                case ".pcx":
                    MimeType = "image/x-pcx";
                    break;
                case ".pdb":
                    MimeType = "chemical/x-pdb";
                    break;
                // PDF resources uploaded through WriteResource get this type.
                case ".pdf":
                    MimeType = "application/pdf";
                    break;
                case ".pfunk":
                    MimeType = "audio/make";
                    break;
                case ".pgm":
                    MimeType = "image/x-portable-greymap";
                    break;
                case ".pic":
                    MimeType = "image/pict";
                    break;
                case ".pict":
                    MimeType = "image/pict";
                    break;
                case ".pkg":
                    MimeType = "application/x-newton-compatible-pkg";
                    break;
                case ".pko":
                    MimeType = "application/vnd.ms-pki.pko";
                    break;
                case ".pl":
                    MimeType = "text/plain";
                    break;
                case ".plx":
                    MimeType = "application/x-pixclscript";
                    break;
                case ".pm":
                    MimeType = "image/x-xpixmap";
                    break;
                case ".pm4":
                    MimeType = "application/x-pagemaker";
                    break;
                case ".pm5":
                    MimeType = "application/x-pagemaker";
                    break;
                case ".png":
                    MimeType = "image/png";
                    break;
                case ".pnm":
                    MimeType = "application/x-portable-anymap";
                    break;
                case ".pot":
                    MimeType = "application/vnd.ms-powerpoint";
                    break;
                case ".pov":
                    MimeType = "model/x-pov";
                    break;
                case ".ppa":
                    MimeType = "application/vnd.ms-powerpoint";
                    break;
                case ".ppm":
                    MimeType = "image/x-portable-pixmap";
                    break;
                case ".pps":
                    MimeType = "application/vnd.ms-powerpoint";
                    break;
                case ".ppt":
                    MimeType = "application/vnd.ms-powerpoint";
                    break;
                case ".ppz":
                    MimeType = "application/vnd.ms-powerpoint";
                    break;
                case ".pre":
                    MimeType = "application/x-freelance";
                    break;
                case ".prt":
                    MimeType = "application/pro_eng";
                    break;
                case ".ps":
                    MimeType = "application/postscript";
                    break;
                case ".psd":
                    MimeType = "application/octet-stream";
                    break;
                case ".pvu":
                    MimeType = "paleovu/x-pv";
                    break;
                case ".pwz":
                    MimeType = "application/vnd.ms-powerpoint";
                    break;
                case ".py":
                    MimeType = "text/x-script.phyton";
                    break;
                case ".pyc":
                    MimeType = "applicaiton/x-bytecode.python";
                    break;
                case ".qcp":
                    MimeType = "audio/vnd.qcelp";
                    break;
                case ".qd3":
                    MimeType = "x-world/x-3dmf";
                    break;
                case ".qd3d":
                    MimeType = "x-world/x-3dmf";
                    break;
                case ".qif":
                    MimeType = "image/x-quicktime";
                    break;
                case ".qt":
                    MimeType = "video/quicktime";
                    break;
                case ".qtc":
                    MimeType = "video/x-qtc";
                    break;
                case ".qti":
                    MimeType = "image/x-quicktime";
                    break;
                case ".qtif":
                    MimeType = "image/x-quicktime";
                    break;
                case ".ra":
                    MimeType = "audio/x-pn-realaudio";
                    break;
                case ".ram":
                    MimeType = "audio/x-pn-realaudio";
                    break;
                case ".ras":
                    MimeType = "application/x-cmu-raster";
                    break;
                case ".rast":
                    MimeType = "image/cmu-raster";
                    break;
                case ".rexx":
                    MimeType = "text/x-script.rexx";
                    break;
                case ".rf":
                    MimeType = "image/vnd.rn-realflash";
                    break;
                case ".rgb":
                    MimeType = "image/x-rgb";
                    break;
                case ".rm":
                    MimeType = "application/vnd.rn-realmedia";
                    break;
                case ".rmi":
                    MimeType = "audio/mid";
                    break;
                case ".rmm":
                    MimeType = "audio/x-pn-realaudio";
                    break;
                case ".rmp":
                    MimeType = "audio/x-pn-realaudio";
                    break;
                case ".rng":
                    MimeType = "application/ringing-tones";
                    break;
                case ".rnx":
                    MimeType = "application/vnd.rn-realplayer";
                    break;
                case ".roff":
                    MimeType = "application/x-troff";
                    break;
                case ".rp":
                    MimeType = "image/vnd.rn-realpix";
                    break;
                case ".rpm":
                    MimeType = "audio/x-pn-realaudio-plugin";
                    break;
                case ".rt":
                    MimeType = "text/richtext";
                    break;
                case ".rtf":
                    MimeType = "text/richtext";
                    break;
                case ".rtx":
                    MimeType = "text/richtext";
                    break;
                case ".rv":
                    MimeType = "video/vnd.rn-realvideo";
                    break;
                case ".s":
                    MimeType = "text/x-asm";
                    break;
                case ".s3m":
                    MimeType = "audio/s3m";
                    break;
                case ".saveme":
                    MimeType = "application/octet-stream";
                    break;
                case ".sbk":
                    MimeType = "application/x-tbook";
                    break;
                case ".scm":
                    MimeType = "application/x-lotusscreencam";
                    break;
                case ".sdml":
                    MimeType = "text/plain";
                    break;
                case ".sdp":
                    MimeType = "application/sdp";
                    break;
                case ".sdr":
                    MimeType = "application/sounder";
                    break;
                case ".sea":
                    MimeType = "application/sea";
                    break;
                case ".set":
                    MimeType = "application/set";
                    break;
                case ".sgm":
                    MimeType = "text/sgml";
                    break;
                case ".sgml":
                    MimeType = "text/sgml";
                    break;
                case ".sh":
                    MimeType = "application/x-sh";
                    break;
                case ".shar":
                    MimeType = "application/x-shar";
                    break;
                case ".shtml":
                    MimeType = "text/html";
                    break;
                case ".sid":
                    MimeType = "audio/x-psid";
                    break;
                case ".sit":
                    MimeType = "application/x-sit";
                    break;
                case ".skd":
                    MimeType = "application/x-koan";
                    break;
                case ".skm":
                    MimeType = "application/x-koan";
                    break;
                case ".skp":
                    MimeType = "application/x-koan";
                    break;
                case ".skt":
                    MimeType = "application/x-koan";
                    break;
                case ".sl":
                    MimeType = "application/x-seelogo";
                    break;
                case ".smi":
                    MimeType = "application/smil";
                    break;
                case ".smil":
                    MimeType = "application/smil";
                    break;
                case ".snd":
                    MimeType = "audio/basic";
                    break;
                case ".sol":
                    MimeType = "application/solids";
                    break;
                case ".spc":
                    MimeType = "text/x-speech";
                    break;
                case ".spl":
                    MimeType = "application/futuresplash";
                    break;
                case ".spr":
                    MimeType = "application/x-sprite";
                    break;
                case ".sprite":
                    MimeType = "application/x-sprite";
                    break;
                case ".src":
                    MimeType = "application/x-wais-source";
                    break;
                case ".ssi":
                    MimeType = "text/x-server-parsed-html";
                    break;
                case ".ssm":
                    MimeType = "application/streamingmedia";
                    break;
                case ".sst":
                    MimeType = "application/vnd.ms-pki.certstore";
                    break;
                case ".step":
                    MimeType = "application/step";
                    break;
                case ".stl":
                    MimeType = "application/sla";
                    break;
                case ".stp":
                    MimeType = "application/step";
                    break;
                case ".sv4cpio":
                    MimeType = "application/x-sv4cpio";
                    break;
                case ".sv4crc":
                    MimeType = "application/x-sv4crc";
                    break;
                case ".svf":
                    MimeType = "image/vnd.dwg";
                    break;
                case ".svr":
                    MimeType = "application/x-world";
                    break;
                case ".swf":
                    MimeType = "application/x-shockwave-flash";
                    break;
                case ".t":
                    MimeType = "application/x-troff";
                    break;
                case ".talk":
                    MimeType = "text/x-speech";
                    break;
                case ".tar":
                    MimeType = "application/x-tar";
                    break;
                case ".tbk":
                    MimeType = "application/toolbook";
                    break;
                case ".tcl":
                    MimeType = "application/x-tcl";
                    break;
                case ".tcsh":
                    MimeType = "text/x-script.tcsh";
                    break;
                case ".tex":
                    MimeType = "application/x-tex";
                    break;
                case ".texi":
                    MimeType = "application/x-texinfo";
                    break;
                case ".texinfo":
                    MimeType = "application/x-texinfo";
                    break;
                case ".text":
                    MimeType = "text/plain";
                    break;
                case ".tgz":
                    MimeType = "application/x-compressed";
                    break;
                case ".tif":
                    MimeType = "image/tiff";
                    break;
                case ".tiff":
                    MimeType = "image/tiff";
                    break;
                case ".tr":
                    MimeType = "application/x-troff";
                    break;
                case ".tsi":
                    MimeType = "audio/tsp-audio";
                    break;
                case ".tsp":
                    MimeType = "application/dsptype";
                    break;
                case ".tsv":
                    MimeType = "text/tab-separated-values";
                    break;
                case ".turbot":
                    MimeType = "image/florian";
                    break;
                case ".txt":
                    MimeType = "text/plain";
                    break;
                case ".uil":
                    MimeType = "text/x-uil";
                    break;
                case ".uni":
                    MimeType = "text/uri-list";
                    break;
                case ".unis":
                    MimeType = "text/uri-list";
                    break;
                case ".unv":
                    MimeType = "application/i-deas";
                    break;
                case ".uri":
                    MimeType = "text/uri-list";
                    break;
                case ".uris":
                    MimeType = "text/uri-list";
                    break;
                case ".ustar":
                    MimeType = "application/x-ustar";
                    break;
                case ".uu":
                    MimeType = "application/octet-stream";
                    break;
                case ".uue":
                    MimeType = "text/x-uuencode";
                    break;
                case ".vcd":
                    MimeType = "application/x-cdlink";
                    break;
                case ".vcs":
                    MimeType = "text/x-vcalendar";
                    break;
                case ".vda":
                    MimeType = "application/vda";
                    break;
                case ".vdo":
                    MimeType = "video/vdo";
                    break;
                case ".vew":
                    MimeType = "application/groupwise";
                    break;
                case ".viv":
                    MimeType = "video/vivo";
                    break;
                case ".vivo":
                    MimeType = "video/vivo";
                    break;
                case ".vmd":
                    MimeType = "application/vocaltec-media-desc";
                    break;
                case ".vmf":
                    MimeType = "application/vocaltec-media-file";
                    break;
                case ".voc":
                    MimeType = "audio/voc";
                    break;
                case ".vos":
                    MimeType = "video/vosaic";
                    break;
                case ".vox":
                    MimeType = "audio/voxware";
                    break;
                case ".vqe":
                    MimeType = "audio/x-twinvq-plugin";
                    break;
                case ".vqf":
                    MimeType = "audio/x-twinvq";
                    break;
                case ".vql":
                    MimeType = "audio/x-twinvq-plugin";
                    break;
                case ".vrml":
                    MimeType = "application/x-vrml";
                    break;
                case ".vrt":
                    MimeType = "x-world/x-vrt";
                    break;
                case ".vsd":
                    MimeType = "application/x-visio";
                    break;
                case ".vst":
                    MimeType = "application/x-visio";
                    break;
                case ".vsw":
                    MimeType = "application/x-visio";
                    break;
                case ".w60":
                    MimeType = "application/wordperfect6.0";
                    break;
                case ".w61":
                    MimeType = "application/wordperfect6.1";
                    break;
                case ".w6w":
                    MimeType = "application/msword";
                    break;
                case ".wav":
                    MimeType = "audio/wav";
                    break;
                case ".wb1":
                    MimeType = "application/x-qpro";
                    break;
                case ".wbmp":
                    MimeType = "image/vnd.wap.wbmp";
                    break;
                case ".web":
                    MimeType = "application/vnd.xara";
                    break;
                case ".wiz":
                    MimeType = "application/msword";
                    break;
                case ".wk1":
                    MimeType = "application/x-123";
                    break;
                case ".wmf":
                    MimeType = "windows/metafile";
                    break;
                case ".wml":
                    MimeType = "text/vnd.wap.wml";
                    break;
                case ".wmlc":
                    MimeType = "application/vnd.wap.wmlc";
                    break;
                case ".wmls":
                    MimeType = "text/vnd.wap.wmlscript";
                    break;
                case ".wmlsc":
                    MimeType = "application/vnd.wap.wmlscriptc";
                    break;
                case ".word":
                    MimeType = "application/msword";
                    break;
                case ".wp":
                    MimeType = "application/wordperfect";
                    break;
                case ".wp5":
                    MimeType = "application/wordperfect";
                    break;
                case ".wp6":
                    MimeType = "application/wordperfect";
                    break;
                case ".wpd":
                    MimeType = "application/wordperfect";
                    break;
                case ".wq1":
                    MimeType = "application/x-lotus";
                    break;
                case ".wri":
                    MimeType = "application/mswrite";
                    break;
                case ".wrl":
                    MimeType = "application/x-world";
                    break;
                case ".wrz":
                    MimeType = "x-world/x-vrml";
                    break;
                case ".wsc":
                    MimeType = "text/scriplet";
                    break;
                case ".wsrc":
                    MimeType = "application/x-wais-source";
                    break;
                case ".wtk":
                    MimeType = "application/x-wintalk";
                    break;
                case ".xbm":
                    MimeType = "image/x-xbitmap";
                    break;
                case ".xdr":
                    MimeType = "video/x-amt-demorun";
                    break;
                case ".xgz":
                    MimeType = "xgl/drawing";
                    break;
                case ".xif":
                    MimeType = "image/vnd.xiff";
                    break;
                case ".xl":
                    MimeType = "application/excel";
                    break;
                case ".xla":
                    MimeType = "application/vnd.ms-excel";
                    break;
                case ".xlb":
                    MimeType = "application/vnd.ms-excel";
                    break;
                case ".xlc":
                    MimeType = "application/vnd.ms-excel";
                    break;
                case ".xld":
                    MimeType = "application/vnd.ms-excel";
                    break;
                case ".xlk":
                    MimeType = "application/vnd.ms-excel";
                    break;
                case ".xll":
                    MimeType = "application/vnd.ms-excel";
                    break;
                case ".xlm":
                    MimeType = "application/vnd.ms-excel";
                    break;
                case ".xls":
                    MimeType = "application/vnd.ms-excel";
                    break;
                case ".xlt":
                    MimeType = "application/vnd.ms-excel";
                    break;
                case ".xlv":
                    MimeType = "application/vnd.ms-excel";
                    break;
                case ".xlw":
                    MimeType = "application/vnd.ms-excel";
                    break;
                case ".xm":
                    MimeType = "audio/xm";
                    break;
                // XML files get application/xml from the table rather than from the registry.
                case ".xml":
                    MimeType = "application/xml";
                    break;
                case ".xmz":
                    MimeType = "xgl/movie";
                    break;
                case ".xpix":
                    MimeType = "application/x-vnd.ls-xpix";
                    break;
                case ".xpm":
                    MimeType = "image/xpm";
                    break;
                case ".x-png":
                    MimeType = "image/png";
                    break;
                case ".xsr":
                    MimeType = "video/x-amt-showrun";
                    break;
                case ".xwd":
                    MimeType = "image/x-xwd";
                    break;
                case ".xyz":
                    MimeType = "chemical/x-pdb";
                    break;
                case ".z":
                    MimeType = "application/x-compressed";
                    break;
                case ".zip":
                    MimeType = "application/zip";
                    break;
                case ".zoo":
                    MimeType = "application/octet-stream";
                    break;
                case ".zsh":
                    MimeType = "text/x-script.zsh";
                    break;
                // Extensions missing from the table fall back to the machine's registry, so the
                // result for them can differ between machines.
                default:
                    MimeType = RegMimeType(ext);
                    break;
            }
            return MimeType;
        }

        /// <summary>
        /// Reads the "Content Type" value under HKEY_CLASSES_ROOT for the extension. Returns null
        /// when the key or the value is absent. This works only where the Windows registry is
        /// available.
        /// </summary>
        private static string RegMimeType(string ext)
        {
            String ret = null;
            RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(ext);
            if (regKey != null && regKey.GetValue("Content Type") != null)
            {
                ret = regKey.GetValue("Content Type").ToString();
            }
            return ret;
        }

       /// <summary>
       /// Sets the Policy so groupOrUserName has the rights to view folder
       /// </summary>
       /// <param name="groupOrUserName">Group or user being granted access</param>
       /// <param name="folder">Folder to add rights too</param>
        public void SetSystemWideRole(string groupOrUserName, string folder)
        {
            // Grants an account the "System Administrator" system role, then a folder role on the
            // current folder and, recursively, on the named subfolder. The system policies are
            // written only when the account lacks that role. If no role with that exact name
            // exists, the system policies are left alone. Any exception in this block is rethrown,
            // so the folder steps after it are skipped.
            try
            {
                Role roleOut = null;
                Role[] roles = ListSystemRoles();
                // Looks up the role by exact name in the system-scope role list, so the granted
                // Role object carries the server's own data.
                foreach (Role iRole in roles)   
                {
                    if (iRole.Name == "System Administrator")
                    {
                        roleOut = iRole;
                        break;
                    }
                }
                if (roleOut != null)
                {
                    bool entryFound = false;
                    bool roleFound = false;
                    // Prepared as a new entry with just the system role; it is used only if the
                    // account has no existing entry.
                    Policy policy = new Policy();
                    policy.GroupUserName = groupOrUserName;
                    ArrayList rolelist = new ArrayList();
                    rolelist.Add(roleOut);
                    policy.Roles = (Role[])rolelist.ToArray(typeof(Role));

                    // A failed read returns null, and wrapping null in an ArrayList throws, which
                    // the catch below rethrows.
                    Policy[] policies = ReadSystemPolicies();
                    ArrayList polList = new ArrayList(policies);
                    foreach (Policy item in policies)
                    {
                        // The account comparison is delegated to Functions.CompareADAccountNames
                        // rather than plain string equality.
                        if (Functions.CompareADAccountNames(item.GroupUserName, groupOrUserName))
                        {
                            entryFound = true;
                            // policy now refers to the existing entry, which is also held in
                            // polList, so changing its Roles below changes the list that gets
                            // written.
                            policy = item;
                            foreach (Role iRole in item.Roles)
                            {
                                // The flag accumulates across the role loop, and the loop stops on
                                // the first role with the same name.
                                roleFound |= iRole.Name == roleOut.Name;
                                if (roleFound)
                                    break;
                            }
                            // The account already has the role, so nothing is written.
                            if (roleFound)
                                break;
                            //Hvis entry findes, men roll ikke findes, 
                            //Skal vi lige have tilføjet rollen til eksisterende roller
                            rolelist = new ArrayList(policy.Roles);
                            // The existing roles are kept and the system role is appended to them.
                            rolelist.Add(roleOut);
                            policy.Roles = (Role[])rolelist.ToArray(typeof(Role));
                            break;
                        }
                    }
                    // Hvis der endnu ikke indgår denne Role i listen, skal vi  tilføje den.
                    if (!roleFound)
                    {
                        // Only a brand-new entry is appended; an existing entry was already
                        // updated in place.
                        if (!entryFound)
                            polList.Add(policy);
                        policies = (Policy[])new ArrayList(polList).ToArray(typeof(Policy));
                        // Written straight to the proxy rather than through WriteSystemPolicies,
                        // so a failure here reaches the catch and is rethrown.
                        _rs.SetSystemPolicies(policies);
                    }
                }
            }
            catch (Exception e)
            {
                // Rethrowing here means the folder grants below run only when the system policy
                // step succeeds or finds nothing to do.
                throw e;
            }
            //Hvis rollen kunne blive tilføjet kunne der eksistere en rolle "System wide" lige under
            //folderen der vises i SSRS (der hvor brugeren kan specificere rettigheder)
            //siden skal Browser rollen også tildeles til folderen der vises. Det kan også have
            //en virkning om at den tildeles til den folder der vises
            SetSystemWideRoleOnFolder(_path, groupOrUserName);
            // The folder is resolved under the current path: _path "/Reports" and folder "Sales"
            // give "/Reports/Sales", which is processed with its subfolders.
            SetSystemWideRoleOnFolder(URLPathCombine(_path, folder),groupOrUserName, true);
        }

        /// <summary>
        /// Sets the Policy so groupOrUserName has the rights to view folder
        /// </summary>
        /// <param name="groupOrUserName">Group or user being granted access</param>
        /// <param name="folder">Folder to add rights too</param>
        public void SetSystemWideRoleOnFolder(string folder, string groupOrUserName)
        {
            // Non-recursive form: only the given folder's own policy is updated.
            SetSystemWideRoleOnFolder(folder, groupOrUserName, false);
        }

        /// <summary>
        /// Sets the Policy so groupOrUserName has the rights to view folder
        /// </summary>
        /// <param name="groupOrUserName">Group or user being granted access</param>
        /// <param name="folder">Folder to add rights too</param>
        /// <param name="recursive">Should Policy be set recursively?</param>
        public void SetSystemWideRoleOnFolder(string folder, string groupOrUserName, bool recursive)
        {
            // Normalizes the folder to an absolute path with no trailing slash: " Reports/Sales/ "
            // becomes "/Reports/Sales", while "/" stays "/" because of the length check.
            folder = folder.Trim();
            folder = (folder.StartsWith("/") ? "" : "/") + folder;
            if (folder.EndsWith("/")
                &&
                folder.Length > 1)
                folder = folder.Substring(0, folder.Length - 1);

            // A folder that fails the upward existence walk is skipped without error.
            if (!CheckFolderExist(folder))
                return;
            // _path is set to "/" so ReadPolicies and WritePolicies, which resolve through
            // URLPath, treat folder as absolute: URLPathCombine("/", "/Reports/Sales") gives
            // "/Reports/Sales". The saved value is put back only when the method runs to its last
            // line.
            string currPath = _path;
            _path = "/";
            bool inheritParent;
            // inheritParent reports whether the folder currently takes its parent's security; it
            // is passed unchanged to the write below.
            Policy[] policies = ReadPolicies(folder, out inheritParent);
            bool entryFound = false;
            bool roleFound = false;
            Policy policy = new Policy();
            policy.GroupUserName = groupOrUserName;
            // The role granted on folders is the one named "Content Manager", whatever the
            // variable name suggests.
            Role roleBrowser = new Role();
            roleBrowser.Name = "Content Manager";
            // Fetched from the server; a failure here propagates out of the method with _path
            // still set to "/".
            roleBrowser.Description = GetRoleDescription(roleBrowser.Name);
            foreach (Policy item in policies)
            {
                // The loop breaks on the first matching entry, so entryFound stays true once set.
                entryFound = Functions.CompareADAccountNames(item.GroupUserName, groupOrUserName);
                if (entryFound)
                {
                    policy = item;
                    foreach (Role iRole in policy.Roles)
                    {
                        // Every role in the matched entry is checked; any role with the same name
                        // counts as already granted.
                        roleFound |= iRole.Name == roleBrowser.Name;
                    }
                    break;
                }
            }
            // The new entry is appended before its Roles are filled in. The array holds the same
            // object, so the roles added below still end up in the written policies.
            if (!entryFound)       // tilføj entry med roller
                policies = (Policy[])new ArrayList(policies) { policy }.ToArray(typeof(Policy));

            if (!roleFound)        // hvis rollen endnu ikke findes på policy tilføjer vi den nu.
            {
                ArrayList list;
                // A freshly created Policy has no roles yet, hence the null check.
                if (policy.Roles != null)
                    list = new ArrayList(policy.Roles);
                else
                    list = new ArrayList();
                list.Add(roleBrowser);
                policy.Roles = (Role[])list.ToArray(typeof(Role));
                // The policy array is never empty at this point, so RootWritePolicies always takes
                // its SetPolicies branch and writes the whole list for the folder.
                WritePolicies(folder, policies, inheritParent);
            }
            // Recursion covers every subfolder. ListChildren also moves _path to this folder,
            // which is why _path is restored at the end.
            if (recursive && CheckFolderExist(folder))
            {
                // The recursive listing returns all descendants, and each descendant folder
                // recurses again. For folders /A/B/C processed from /A, C is handled once from /A
                // and again from /A/B. The repeat visit finds the role already present and writes
                // nothing.
                foreach (CatalogItem catalogItem in ListChildren(folder, true))
                {
                    if (catalogItem.Type == ItemTypeEnum.Folder)
                    {
                        SetSystemWideRoleOnFolder(catalogItem.Path, groupOrUserName, true);
                    }
                }
            }
            // Restores the current folder that was saved before _path was set to "/".
            _path = currPath;
        }

        /// <summary>
        /// Uploads bytes as resource name into the folder URLPath(path), overwriting any existing
        /// resource. The MIME type comes from the file name's extension and may be null when the
        /// extension is unknown. Only the Hidden property is set. Failures are logged and not
        /// rethrown.
        /// </summary>
        public void WriteResource(byte[] resourceDefinition, string name
                                                    , string path
                                                    , string description
                                                    , string hidden
                                                    )
        {
            string fileName = URLPath(path);
            try
            {
                Property[] props = new Property[1];
                props[0] = CreateHiddenProperty(hidden);
                string mimeType = MimeType(name);
                _rs.CreateResource(name, fileName, true, resourceDefinition, mimeType, props);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
            }
        }
        
        /// <summary>
        /// Creates a shared Analysis Services data source (extension OLEDB-MD) using Integrated
        /// credentials. It is created only when overWrite is true or no data source with that name
        /// exists in the resolved folder. Errors, including a null description, are logged and
        /// swallowed. The returned warnings are always null because the variable is never assigned
        /// after its initialization.
        /// </summary>
        public Warning[] WriteCubeDataSource(string name
                                        , string path
                                        , bool overWrite
                                        , string description
                                        , string dataSource
                                        , string initialCatalog
                                        )
        {
            string fileName = URLPath(path);
            Warning[] warnings = null;
            try
            {
                // Descriptions longer than 512 characters are cut to the first 512; for example,
                // 600 characters become 512.
                if (description.Length > 512)
                    description = description.Substring(0, 512);
                Property[] props = new Property[1];
                props[0] = CreateDescriptionProperty(description);
                DataSourceDefinition definition = new DataSourceDefinition();
                definition.CredentialRetrieval = CredentialRetrievalEnum.Integrated; // til integrated security
                // Plain concatenation: dataSource "srv" and initialCatalog "Cube" give "data
                // source=srv;initial catalog=Cube".
                definition.ConnectString = "data source=" + dataSource + ";initial catalog=" + initialCatalog;
                definition.Enabled = true;
                definition.EnabledSpecified = true;
                definition.Extension = "OLEDB-MD";
                definition.ImpersonateUserSpecified = false;
                definition.Prompt = null;
                definition.WindowsCredentials = false;
                // When overWrite is false and the item already exists, nothing is sent to the
                // server; when overWrite is true the existence check is skipped.
                if (overWrite || !CheckExist(ItemTypeEnum.DataSource, fileName, name))
                    _rs.CreateDataSource(name, fileName, overWrite, definition, props);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
            }
            return warnings;
        }

        /// <summary>
        /// SQL Server twin of WriteCubeDataSource: same truncation, credentials and
        /// create-if-missing rule, but with the "SQL" extension and "Data Source=...;Initial
        /// Catalog=..." keywords. It also always returns null and logs instead of throwing.
        /// </summary>
        public Warning[] WriteDataSource(string name
                                        , string path
                                        , bool overWrite
                                        , string description
                                        , string dataSource
                                        , string initialCatalog
                                        )
        {
            string fileName = URLPath(path);
            Warning[] warnings = null;
            try
            {
                if (description.Length > 512)
                    description = description.Substring(0, 512);
                Property[] props = new Property[1];
                props[0] = CreateDescriptionProperty(description);
                DataSourceDefinition definition = new DataSourceDefinition();
                definition.CredentialRetrieval = CredentialRetrievalEnum.Integrated; // til integrated security
                // For example, dataSource "db01" and initialCatalog "Sales" give "Data
                // Source=db01;Initial Catalog=Sales".
                definition.ConnectString = "Data Source=" + dataSource + ";Initial Catalog=" + initialCatalog;
                definition.Enabled = true;
                definition.EnabledSpecified = true;
                definition.Extension = "SQL";
                definition.ImpersonateUserSpecified = false;
                definition.Prompt = null;
                definition.WindowsCredentials = false;
                if (overWrite || !CheckExist(ItemTypeEnum.DataSource, fileName, name))
                    _rs.CreateDataSource(name, fileName, overWrite, definition, props);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
            }
            return warnings;
        }

        /// <summary>
        /// Publishes into the current folder with an empty description, hidden set to "True" and
        /// overwriting on. _path is passed as the folder argument, which the full overload resolves
        /// again through URLPath.
        /// </summary>
        public Warning[] WriteReport(byte[] reportDefinition, string name)
        {
            return WriteReport(reportDefinition, name, _path, "", "True");
        }

        /// <summary>
        /// Reads the source report from oldPath and oldName, joined without _path, then publishes
        /// it as newName in newPath resolved against _path, hidden and with an empty description. A
        /// failed read leaves reportDefinition null, which is passed to WriteReport unchanged.
        /// </summary>
        public Warning[] CopyReport(string oldName, string newName, string oldPath, string newPath)
        {
            Byte[] reportDefinition = null;
            // The arguments are passed into ReadReport(path, name) with the folder first.
            reportDefinition = ReadReport(oldPath, oldName);
            return WriteReport(reportDefinition, newName, newPath, "", "True");
        }

        /// <summary>
        /// Connects the SSRS
        /// </summary>
        /// <param name="url">URL til kald ab SSRS</param>
        public void Connect(string url)
        {

            // Each call builds a fresh proxy, but _Connected is not reset. Calling Connect again
            // on a connected instance swaps in the new proxy and URL without probing the server or
            // reloading schedules.
            _rs = new ReportingService2005();

            _Url = url;
            if (_Url.IndexOf("http") == -1)
                _Url = "http://" + _Url;
            _SoapUrl = _Url + wsdl;

            _rs.Url = _SoapUrl;

            // Basic mode: the credential is requested for the base URL with the "Basic" scheme.
            // PreAuthenticate sends it with the first request instead of waiting for a challenge.
            if (_authenticationType != AuthenticationType.Integrated)
            {
                NetworkCredential networkCredential = new NetworkCredential(_authUser, _authPassword, _authDomain);
                Uri uri = new Uri(_Url);
                ICredentials credentials = networkCredential.GetCredential(uri, "Basic");
                _rs.Credentials = credentials;
                _rs.PreAuthenticate = true;
            }
            else
            {
                // Integrated mode: the proxy authenticates with the default credentials of the
                // running process.
                _rs.Credentials = CredentialCache.DefaultCredentials;

                _rs.UseDefaultCredentials = true;

            }
            // Timeouts are retried: the first attempt and each timeout sleep 30 seconds and retry
            // while counter < 3. That allows four attempts in all. After a fourth timeout the loop
            // ends without throwing and Connected stays false, so callers must check Connected.
            bool retry = true;
            int counter = 0;
            while (!_Connected & retry)
            {
                try
                {
                    // Cleared first so that every outcome except a recognised timeout ends the
                    // loop after this attempt.
                    retry = false;
                    // A cheap authenticated call used as the connection test; it fails if the URL
                    // is wrong or the account lacks system-level permission.
                    _rs.GetSystemPolicies();
                    _Connected = true;
                    // The shared schedule IDs are cached only here; FixMatchData consults this
                    // list to tell schedule IDs from schedule XML.
                    _scheduleList = new List<string>();
                    foreach (var s in _rs.ListSchedules())
                        _scheduleList.Add(s.ScheduleID);

                }
                catch (SoapException e)
                {
                    // A SOAP fault means the server answered, so it is reported at once as a
                    // connection failure without retrying.
                    _Connected = false;
                    throw new GARRORIO.Common.Exceptions.CouldNotConnectException("Ugyldig URL. \r\n Fejlbesked: " + e.Detail.OuterXml, e);
                }
                catch (WebException e)
                {
                    _Connected = false;
                    //ved VPN forbindelse blev man af og til timeoutet.. 
                    //Prøver derfor at afvente og kalde igen. 
                    //Står og kalder med samme fejl.. et par gange så har det virket. 
                    //valgte derfor at automatisere. 
                    if (!string.IsNullOrEmpty(e.Message))
                    {
                        // Case-sensitive search that must match after the first character of the
                        // message; other WebException texts fall through to the throw below.
                        if (e.Message.IndexOf("timeout") > 0 || e.Message.IndexOf("timed out") > 0)
                        {
                            ExceptionLogging.Log("Fik timeout i kald af GetSystemPolicies:" + e.Message);
                            System.Threading.Thread.Sleep(30 * 1000);
                            // Trace: counter 0, 1 and 2 give retry true, and counter 3 gives retry
                            // false, so the fourth timeout exits the loop.
                            retry = counter < 3; counter++;
                            continue;
                        }
                    }
                    // Non-timeout network errors, such as name resolution or HTTP failures, end
                    // the connect attempt with the full exception text.
                    throw new GARRORIO.Common.Exceptions.CouldNotConnectException("Ugyldig URL eller manglende rettigheder. \r\n Fejlbesked: " + e.ToString(), e);
                }

                catch (Exception e)
                {
                    _Connected = false;
                    // Any other exception type is also wrapped as a connection failure and ends
                    // the loop.
                    throw new GARRORIO.Common.Exceptions.CouldNotConnectException("Fejlbesked: " + e.ToString(), e);
                }
            }
        }

        /// <summary>
        /// Direct pass-through to the server's shared schedule list; the result is not cached,
        /// unlike the IDs loaded by Connect.
        /// </summary>
        public Schedule[] ListSchedules()
        {
            return _rs.ListSchedules();
        }

        /// <summary>
        /// Lists the reports attached to one shared schedule ID.
        /// </summary>
        public CatalogItem[] ListScheduledReports(string scheduleID)
        {
            return _rs.ListScheduledReports(scheduleID);
        }

        public Subscription[] ListReportSubscriptions(string reportPath)
        {
            // The report path is sent as given, not resolved against _path.
            return _rs.ListSubscriptions(reportPath, null);
        }

        public void DeleteSubscription(string subscriptionID)
        {
            _rs.DeleteSubscription(subscriptionID);
        }

        public void GetReportSubscriptionProperties(string subscriptionID, 
                                                    out ExtensionSettings extensionSettings,
                                                    out string description, 
                                                    out ActiveState active, 
                                                    out string status, 
                                                    out string eventType, 
                                                    out string matchData, 
                                                    out ParameterValue[] parameters)
        {
            // Fills all subscription fields at once. matchData here is the value FixMatchData
            // expects as input.
            _rs.GetSubscriptionProperties(subscriptionID, out extensionSettings,
                        out description, out active, out status, out eventType,
                        out matchData, out parameters);
        }

        public void CreateReportSubscription(string reportPath, ExtensionSettings extensionSettings, string description, string eventType, string matchData, ParameterValue[] parameters)
        {
            // Creates a subscription from the given parts; passing match data through FixMatchData
            // first keeps a one-off schedule's start time from lying in the past.
            _rs.CreateSubscription(reportPath, extensionSettings, description, eventType, matchData, parameters);
        }

        /// <summary>
        /// Creates folder name under path with Description and Hidden properties, but only when
        /// CheckExist finds no such folder, so repeated calls are harmless. SOAP faults are only
        /// written to the console and other errors are logged; no error reaches the caller.
        /// </summary>
        public void CreateFolder(string name, string description, string hidden, string path)
        {
            try
            {
                if (!CheckExist(ItemTypeEnum.Folder, path, name))
                {
                    Property[] props = new Property[2];

                    props[0] = CreateDescriptionProperty(description);
                    props[1] = CreateHiddenProperty(hidden);
                    // The existence check normalizes path, but the path itself is passed to the
                    // server unchanged, so it must already be absolute.
                    _rs.CreateFolder(name, path, props);
                }
            }
            catch (SoapException e)
            {
                System.Console.WriteLine(e.Detail.OuterXml);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
            }
        }

        /// <summary>
        /// Creates every missing folder along a path, parents first. For example, _path "/Reports"
        /// and path "Sales/North" give "/Reports/Sales/North", leaf "North" and parent
        /// "/Reports/Sales". A missing parent is created by recursion, and the recursion ends when
        /// the parent is "/" or already exists.
        /// </summary>
        public void CreateFolderPath(string path, string description, string hidden)
        {
            // When path is rooted, Path.Combine ignores _path, which lets the recursive call pass
            // an absolute parent.
            string strPath = System.IO.Path.Combine(_path, path).Replace(System.IO.Path.DirectorySeparatorChar, '/');
            string[] items = strPath.Split('/');
            string rootName = items[items.Length - 1];
            // Cuts at the last occurrence of the leaf name, minus one for its slash: "/Reports"
            // gives "" and then "/".
            string newPath = strPath.Substring(0, strPath.LastIndexOf(rootName) - 1);
            newPath = (!newPath.StartsWith("/") ? "/" : "") + newPath;
            if (newPath != Root && !CheckFolderExist(newPath))
                CreateFolderPath(newPath, description, hidden);
            // CreateFolder checks existence itself, so calling this on a path that already exists
            // changes nothing.
            CreateFolder(rootName, description, hidden, newPath);
        }

        private Property CreateProperty(string propertyName, string propertyValue)
        {
            // A null value is stored as an empty string so the property always has a value.
            Property prop = new Property() { Name = propertyName, Value = (propertyValue == null ? "" : propertyValue) };
            return prop;
        }

        private Property CreateDescriptionProperty(string description)
        {
            // Builds the "Description" property used by WriteReport, CreateFolder and the data
            // source writers.
            return CreateProperty(propertyName: "Description", propertyValue: description);
        }
        private Property CreateHiddenProperty(string hidden)
        {
            // Builds the "Hidden" property from the caller's text, for example "True".
            return CreateProperty(propertyName: "Hidden", propertyValue: hidden);
        }

        /// <summary>
        /// Download the specified report definition to the specified output file
        /// using the local URL of the server.
        /// </summary>
        public void DownloadReport(string report, string outputFileName)
        {
            // The Byte type array to contain the report definition.
            byte[] definition = new Byte[] { };
            // Fetches the RDL of report in the current folder and writes it to a file. Relative
            // file names are placed under the application's base directory in an SSRS subfolder,
            // and missing directories are created. Every download error is logged and rethrown, so
            // no file is written on failure.
            try
            {
                // 600000 ms is 10 minutes. The timeout stays set on the proxy for all later calls
                // on this instance.
                _rs.Timeout = 600000; // Milliseconds
                // Joined with a plain "/" rather than URLPathCombine: _path "/Reports" and report
                // "Sales" give "/Reports/Sales".
                definition = _rs.GetReportDefinition(_path + "/" + report);
            }
            catch (SoapException e)
            {
                System.Console.WriteLine(e.Detail.OuterXml);
                ExceptionLogging.Log(e);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            catch (System.Net.WebException e)
            {
                ExceptionLogging.Log(e);
                throw;
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
                throw;
            }

            //When the report is downloaded
            string filePath = outputFileName;

            // Hvis det er et relativt protocol oprettes der som en mappe i AppDomain folderen
            if (!Path.IsPathRooted(filePath))
                filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "\\SSRS\\", filePath);
            // GetFullPath resolves ".." segments: "out\a.rdl" becomes the base directory plus
            // "SSRS\out\a.rdl".
            filePath = Path.GetFullPath(filePath);
            string baseDir = Path.GetDirectoryName(filePath);
            // Creates the whole missing directory chain so the file write below cannot fail for
            // lack of a folder.
            if (!Directory.Exists(baseDir))
                Directory.CreateDirectory(baseDir);

            // Create a file stream and write the report definition to the specified file.
            FileStream fs = new FileStream(filePath, FileMode.Create);      // path to add rdl
            // FileMode.Create truncates any existing file, so an earlier download of the same name
            // is replaced entirely.
            fs.Write(definition, 0, definition.Length);
            fs.Close();
        }
    }
}
