// Stand-in for the host framework's enums that the plug-ins use.

namespace SOLNONEX.Innovator.ApplicationFramework.Public
{
    public enum RequestType
    {
        INITIALIZE = 1,
        Initialize = INITIALIZE,
        Start = INITIALIZE,
        CONTEXT_VERIFY = 2,
        CheckLicense = CONTEXT_VERIFY,
        CanClose = 3,
    }

    public enum ROMode
    {
        CollaborationScope = 1,
        Guest = 2,
        ImportModel = 3,
        ModelGroup = 4,
        ModelUser = 5,
        User = 6,
        UserGroup = 7,
    }
}

namespace SOLNONEX.Innovator.Windows.StandardDialog
{
    public enum ResultType
    {
        Information = 1,
        Info = Information,
        Success = 2,
        Warning = 3,
        Error = 4,
    }
}
