/*
 * Defines the XML-serialized model of an automation script. A root AutomationConfig holds plugins,
 * each plugin holds named dialogs, and each dialog holds an ordered list of actions such as
 * control actions, delays, conditions and nested loops. After XmlSerializer fills the public
 * fields, InitConfig must run to build two lookup tables: dialogs keyed by plugin id and dialog
 * name, and plugins keyed by id. GetDialogConfig then hands out dialogs in file order, marking
 * each as used so that repeated dialogs with the same name come back one at a time. The ToScript
 * methods walk the same tree to render an indented text form.
 */
namespace GARRORIO.Common.Automation {
using System.Xml.Serialization;
using System.Collections;
using System.Xml.Schema;

    
    [System.Xml.Serialization.XmlRootAttribute("AutomationConfig", IsNullable=false)]
    public class AutomationConfig : ElementObject {
        
        /// <summary>
        /// Within this file Mode is only read by ToScript.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("mode")]
        public string Mode;

        [System.Xml.Serialization.XmlAttributeAttribute("server")]
        public string server;

        [System.Xml.Serialization.XmlAttributeAttribute("datamart")]
        public string datamart;

        /// <summary>
        /// Holds Y or N; the five-argument InitConfig maps true to Y and false to N.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("windowslogin")]
        public Windowslogin windowslogin;

        [System.Xml.Serialization.XmlAttributeAttribute("login")]
        public string login;

        [System.Xml.Serialization.XmlAttributeAttribute("password")]
        public string password;

        /// <summary>
        /// Read from a PluginList wrapper element; InitConfig, GetPlugin and ToScript enumerate it
        /// without a null check.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("PluginList")]
        public Plugin[] pluginList;
        
        /// <summary>
        /// Maps "pluginId¤dialogName" (plus "#n" for repeats) to a Dialog; it is built only by
        /// InitConfig and stays null until then.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Hashtable dialogIndex;
        
        /// <summary>
        /// Maps plugin id to Plugin; it is built by InitConfig and read by PostProcessPlugin.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Hashtable pluginIndex;

        public AutomationConfig() {
        }

        /// <summary>
        /// Shortcut for a non-Windows login with empty login and password.
        /// </summary>
        public void InitConfig(string server, string datamart)
        {
            InitConfig(server, datamart, false, "", "");
        }

        /// <summary>
        /// Stores the connection settings first, then lets the parameterless overload rebuild the
        /// indexes.
        /// </summary>
        public void InitConfig(string server, string datamart, bool windowslogin, string login, string password)
        {
            this.server = server;
            this.datamart = datamart;
            this.windowslogin = (windowslogin ? Windowslogin.Y : Windowslogin.N);
            this.login = login;
            this.password = password;

            InitConfig();
        }

        /// <summary>
        /// Rebuilds both indexes from pluginList, replacing any earlier tables, so every dialog's
        /// used flag is reset and GetDialogConfig starts again from the first dialog.
        /// Plugin.InitConfig already suffixes repeated names within one plugin, so keys only clash
        /// when two plugins share an id; in that case Hashtable.Add throws ArgumentException.
        /// </summary>
        public void InitConfig() {
            dialogIndex = new Hashtable();
            pluginIndex = new Hashtable();
            foreach (Plugin p in pluginList)
            {
                foreach (DictionaryEntry d in p.InitConfig())
                {
                    ((Dialog)d.Value).used = false;
                    dialogIndex.Add(d.Key, d.Value);
                }
                pluginIndex.Add(p.id, p);
            }
        }

        public override string ToScript(string indent) 
        {
            // Only mode and server are written in the header; the plugin scripts follow inside
            // braces.
            string s = "AutomationConfig" +
                " @mode=\"" + (Mode) +"\"" +
                " server=\"" + (server) +"\"" +
                " " +
                "\r\n{\r\n  ";
            string allConfig = "";
            foreach (Plugin p in pluginList)
            {
                // The separator goes only between entries: with plugins A and B the body is A,
                // then "; \r\n  ", then B.
                allConfig += (allConfig == "" ? "" : "; \r\n  ") + p.ToScript(indent + "  ");
            }

            s += allConfig + "\r\n" + indent + "}\r\n";

            return s;
        }


        /// <summary>
        /// Returns the first dialog with this name whose used flag is false and sets that flag. It
        /// returns null when the name is unknown or none is left. Example: plugin "P" lists two
        /// "Login" dialogs, keyed "P¤Login" and "P¤Login#1". The first call returns the first one.
        /// The second call skips it with i=1 and returns the second. A third call reaches
        /// "P¤Login#2", finds nothing and returns null. InitConfig must run first.
        /// </summary>
        public Dialog GetDialogConfig(string PluginID, string DialogName)
        {
            Dialog result = (Dialog)dialogIndex[PluginID + "¤" + DialogName];
            int i = 0;
            while ((result != null) && (result.used))  // find first unused dialog with the same name
            {
                i++;
                result = (Dialog)dialogIndex[PluginID + "¤" + DialogName + "#" + i.ToString()];
            }
            if (result != null) result.used = true;
            return result;
        }

        /// <summary>
        /// Linear search of pluginList for the first matching id. Unlike pluginIndex, it works
        /// before InitConfig. Returns null when no id matches.
        /// </summary>
        public Plugin GetPlugin(string PluginID)
        {
            Plugin result = null;
            foreach (Plugin p in pluginList)
                if (p.id == PluginID)
                {
                    result = p;
                    break;
                }
            return result;
        }


        /// <summary>
        /// True unless the plugin is found in pluginIndex and its postprocess attribute was present
        /// with value N. Example: postprocess="N" gives false, no attribute gives true, and an
        /// unknown id gives true.
        /// </summary>
        public bool PostProcessPlugin(string PluginID)
        {
            bool result = true;
            if (pluginIndex[PluginID] != null)
            {
                if (((Plugin)pluginIndex[PluginID]).postprocessSpecified)
                    result = result && (((Plugin)pluginIndex[PluginID]).postprocess == PostProcess.Y);
            }
            return result;
        }
    }

    /// <summary>
    /// One plugin entry: an id, optional postprocess and autonext flags, and its dialogs in
    /// document order.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Plugin : ElementObject {
        
        [System.Xml.Serialization.XmlAttributeAttribute("id")]
        public string id;

        [System.Xml.Serialization.XmlAttributeAttribute("postprocess")]
        public PostProcess postprocess;
        
        /// <summary>
        /// XmlSerializer sets this when the postprocess attribute is present. While it is false,
        /// postprocess keeps its default N and PostProcessPlugin ignores it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool postprocessSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute("autonext")]
        public AutoNext autonext;
        
        [System.Xml.Serialization.XmlArrayAttribute("DialogList")]
        public Dialog[] dialogList;

        /// <summary>
        /// True only for autonext="Y"; a missing attribute leaves the default N.
        /// </summary>
        public bool AutoNext
        {
            get
            {
                return autonext == GARRORIO.Common.Automation.AutoNext.Y;
            }
        }

        public override string ToScript(string indent) 
        {
            // Writes N for postprocess when the attribute was absent.
            string s = "Plugin: \"" +
                (id) + "\"" +
                " @supress=\"" + (postprocessSpecified ? postprocess.ToString() : "N") + "\"" +
                " @autonext=\"" + (autonext.ToString()) + "\"\r\n";

            s += indent + "{\r\n  ";
            foreach (Dialog d in dialogList)
            {
                s += d.ToScript(indent + "  ");
            }
            s += "\r\n" + indent + "}\r\n";
            return s;
        }

        /// <summary>
        /// Builds this plugin's part of the dialog index, keyed "id¤name". A repeated name gets the
        /// first free suffix: three dialogs named "Edit" become "id¤Edit", "id¤Edit#1" and
        /// "id¤Edit#2" in list order. GetDialogConfig relies on this numbering.
        /// </summary>
        public Hashtable InitConfig()
        {
            Hashtable result = new Hashtable();
            foreach (Dialog d in dialogList)
            {
                string suffix = "";
                int i = 0;
                while (result.ContainsKey(id + "¤" + d.name + suffix))
                {
                    i++;
                    suffix = "#" + i.ToString();
                }
                result.Add(id + "¤" + d.name + suffix, d);
            }

            return result;
        }
    }
    /// <summary>
    /// A named dialog. MatchCond, ModeCond and Collection extend it, so conditions carry their own
    /// nested action lists.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Dialog : ElementObject {
        
        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string name;

        /// <summary>
        /// Each child element name picks the type to create, and the ArrayList keeps the actions in
        /// document order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Control", typeof(ControlAction))]
        [System.Xml.Serialization.XmlElementAttribute("Delay", typeof(Delay))]
        [System.Xml.Serialization.XmlElementAttribute("AssertMessage", typeof(AssertMessage))]
        [System.Xml.Serialization.XmlElementAttribute("Display", typeof(Display))]
        [System.Xml.Serialization.XmlElementAttribute("Next", typeof(Next))]
        [System.Xml.Serialization.XmlElementAttribute("HideDisplay", typeof(HideDisplay))]
        [System.Xml.Serialization.XmlElementAttribute("IterateOver", typeof(IterateOver))]
        [System.Xml.Serialization.XmlElementAttribute("SelectAll", typeof(SelectAll))]
        [System.Xml.Serialization.XmlElementAttribute("Collection", typeof(Collection))]
        [System.Xml.Serialization.XmlElementAttribute("MatchCond", typeof(MatchCond))]
        [System.Xml.Serialization.XmlElementAttribute("ModeCond", typeof(ModeCond))]
        [System.Xml.Serialization.XmlElementAttribute("Set", typeof(SetVariable))]
        public System.Collections.ArrayList ActionList;
        
        /// <summary>
        /// Runtime flag for GetDialogConfig; AutomationConfig.InitConfig resets it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool used;

        public override string ToScript(string indent) 
        {
            string s = "Dialog: \"" +
                        (name) + "\"" +
                        "\r\n";

            s += indent + "{\r\n  ";
            
            // Every listed action type derives from ElementObject, so this cast holds for
            // deserialized content.
            foreach (ElementObject o in ActionList)
            {
                s += o.ToScript(indent + "  ");
            }
            s += "\r\n" + indent + "}\r\n";

            return s;
        }
    }

    /// <summary>
    /// Same shape as Dialog, reached through the Collection element.
    /// </summary>
    public class Collection : Dialog {

    }
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Display : ElementObject {

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DisplayFocus focus;
        
        /// <summary>
        /// XmlSerializer sets this when the focus attribute is present.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool focusSpecified;

    }
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Delay : ElementObject {
        
        [System.Xml.Serialization.XmlAttributeAttribute("value")]
        public int delayValue;
    }
    [System.Xml.Serialization.XmlRootAttribute("Set", Namespace="", IsNullable=false)]
    public class SetVariable : ElementObject {
        
        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string variableName;

        [System.Xml.Serialization.XmlAttributeAttribute("value")]
        public string variableValue;
    }
    public class AssertMessage : ElementObject {
        
        [System.Xml.Serialization.XmlAttributeAttribute("value")]
        public string titleValue;
    }
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Next : ElementObject {
    }
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class HideDisplay : ElementObject {

    }
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class IterateOver : ElementObject {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name;

        /// <summary>
        /// A narrower set of actions than Dialog accepts; IterateOver can nest inside itself.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Control", typeof(ControlAction))]
        [System.Xml.Serialization.XmlElementAttribute("Delay", typeof(Delay))]
        [System.Xml.Serialization.XmlElementAttribute("AssertMessage", typeof(AssertMessage))]
        [System.Xml.Serialization.XmlElementAttribute("IterateOver", typeof(IterateOver))]
        [System.Xml.Serialization.XmlElementAttribute("MatchCond", typeof(MatchCond))]
        [System.Xml.Serialization.XmlElementAttribute("SelectAll", typeof(SelectAll))]
        public System.Collections.ArrayList ActionList;
    }
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class SelectAll : ElementObject {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name;

        /// <summary>
        /// Accepts nested IterateOver and SelectAll elements, but no MatchCond.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Control", typeof(ControlAction))]
        [System.Xml.Serialization.XmlElementAttribute("Delay", typeof(Delay))]
        [System.Xml.Serialization.XmlElementAttribute("AssertMessage", typeof(AssertMessage))]
        [System.Xml.Serialization.XmlElementAttribute("IterateOver", typeof(IterateOver))]
        [System.Xml.Serialization.XmlElementAttribute("SelectAll", typeof(SelectAll))]
        public System.Collections.ArrayList ActionList;
    }
    /// <summary>
    /// A condition on a control property; as a Dialog subclass it holds its actions in the
    /// inherited ActionList.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class MatchCond : Dialog {

        [System.Xml.Serialization.XmlAttributeAttribute("value")]
        public string propertyValue;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool cond;
       
        [System.Xml.Serialization.XmlAttributeAttribute("property")]
        public string propertyName;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool propertyNameSpecified;

        /// <summary>
        /// True when value equals cond, so cond="false" makes the match succeed on a false result.
        /// </summary>
        public bool Evaluate(bool value)
        {
            return (cond == value);
        }

        /// <summary>
        /// Falls back to "Text" when the property attribute is absent.
        /// </summary>
        public string PropertyName
        {
            get
            {
                if (!propertyNameSpecified)
                    return "Text";
                else
                    return propertyName;
            }
        }
    }
    /// <summary>
    /// A condition on a named variable compared with variableValue; Evaluate works the same way as
    /// in MatchCond.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ModeCond : Dialog {

        [System.Xml.Serialization.XmlAttributeAttribute("value")]
        public string variableValue;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool cond;
       
        [System.Xml.Serialization.XmlAttributeAttribute("variable")]
        public string variableName;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool variableNameSpecified;

        public bool Evaluate(bool value)
        {
            return (cond == value);
        }


        public string VariableName
        {
            get
            {
                    return variableName;
            }
        }

        public string VariableValue
        {
            get
            {
                    return variableValue;
            }
        }

    }

    /// <summary>
    /// One step on a named control; the action decides which of method, property and value apply.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ControlAction : ElementObject {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ControlActionType action;

        /// <summary>
        /// Each *Specified field is set by XmlSerializer when the matching attribute is present.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool actionSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string method;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool methodSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string property;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool propertySpecified;

        [System.Xml.Serialization.XmlAttributeAttribute("value")]
        public string propertyValue;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool propertyValueSpecified;

        /// <summary>
        /// Renders Assert, CallMethod and SetProperty in readable form. An action with no case
        /// here, such as invoke, or an absent action attribute, leaves result empty after the fixed
        /// prefix.
        /// </summary>
        public override string ToScript(string indent) 
        {
            string result = "";
            if (actionSpecified)
                switch (action)
                {
                    case ControlActionType.Assert :
                        // Example: name "btnOk", property "Text" and value "OK" give
                        // Assert(btnOk.Text="OK").
                        result = "Assert(" + (name)+ "." + property +
                               "=\"" + propertyValue + "\"" +
                               ")";
                        break;
                    case ControlActionType.CallMethod:
                        result = name + "." + method + "()";
                        break;
                    case ControlActionType.RemoveIndex:
                        result = "missing";
                        break;
                    case ControlActionType.RemoveProperty:
                        result = "missing";
                        break;
                    case ControlActionType.SelectFromValue:
                        result = "missing";
                        break;
                    case ControlActionType.SetIndex:
                        result = "missing";
                        break;
                    case ControlActionType.SetProperty :
                        result = (name)+ "." + property 
                               + "=\"" + propertyValue + "\"";
                        break;
                }

            return indent + "ControlAction: " + result +
                    "\"\r\n";
        }
    }
}
