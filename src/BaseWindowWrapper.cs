/// <summary>
/// Base of the windows reached by type: Instance is the window WindowMgr keeps under the class
/// name, made and InitCtrl'd but not opened on first use, so callers can fill it before opening.
/// </summary>
public class BaseWindowWrapper<T> : BaseWindow where T : BaseWindow
{
    public static T Instance
    {
        get
        {
            return Singleton<WindowMgr>.Instance.GetWindow(typeof(T).Name) as T;
        }
    }
}
