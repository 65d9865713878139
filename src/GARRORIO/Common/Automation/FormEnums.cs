/*
 * Enumerations for attribute values in automation XML: Y/N switches for auto-next, post-processing
 * and Windows login, display focus modes, and control action types. XmlSerializer matches
 * attribute text to these member names, so renaming a member changes which files deserialize.
 */
namespace GARRORIO.Common.Automation
{
    public enum AutoNext
    {
        N = 0,
        Y = 1,
    }
    public enum ControlActionType
    {
        Assert = 0,
        
        WaitEnabled = 1,
        
        CallMethod = 2,
        
        SetIndex = 3,
        
        UnSelectFromValue = 4,
        
        SelectFromValue = 5,
        
        PickFromValue = 6,
        
        SetProperty = 7,
        
        RemoveIndex = 8,
        
        RemoveProperty = 9,

        // The names the automation files and the wizard's Automation class use.
        addSelection = 10,

        addTextSelection = 11,

        addTextSelectionOnly = 12,

        removeSelection = 13,

        removeTextSelection = 14,

        removeItemTextSelection = 15,

        invoke = 16,

        setProperty = 17,

        waitEnabled = 18,

        assertValue = 19,
    }
    public enum DisplayFocus {
        
        N,
        
        Y,

        first,
    }
    public enum PostProcess {
        
        N,
        
        Y,
    }
    public enum Windowslogin {
        
        N,
        
        Y,
    }
}
