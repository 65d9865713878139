namespace GARRORIO.Common.Automation
{
    public enum AutoNext
    {
        N = 0,
        Y = 1,
    }
    /// <summary>
    /// The numeric values are explicit and not contiguous with the declaration order used by
    /// ToScript. Changing them alters how stored values map.
    /// </summary>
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
    }
    public enum DisplayFocus {
        
        N,
        
        Y,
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
