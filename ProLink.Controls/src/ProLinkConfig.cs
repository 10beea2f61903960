namespace ProLink.Controls
{
    public enum AxisLocation
    {
        Left_Y,
        Right_Y,
        None,
        // The names the marine bunkering graph uses for the same axes.
        Left = Left_Y,
        Right = Right_Y,
        Unknown = None,
    }

    public enum ControlStyle
    {
        Wave,
        Line,
        TextUnit,
        Plain,
        SelectButton,
    }

    public enum FileCategory
    {
        Drive,
        Folder,
        File,
    }      

    public enum ViewType
    {
        DetailedView,
        ShortView
    }

    public enum SearchMode
    {
        Instant,
        Delayed
    }

    public enum FSItemType 
    {
        Folder,
        File
    }

    public enum SelectionType
    {
        /// <summary>
        /// Selected is 2, not 1; tests that rely on 1 would miss it.
        /// </summary>
        NotSelected = 0,
        Selected = 2,
        // The guided wiring screens' hot spot states: not set, set and used, set and not used, chosen by the
        // user, and the terminal the chosen protocol requires.
        NotSet,
        Set_Use,
        Set_NotUse,
        UserSelected,
        Required
    }

    public enum StretchDirection
    {
        None,
        Both,
        UpOnly,
        DownOnly
    }
   

}
