/// <summary>
/// A pause window with no controls or listeners of its own, which defers closing to the base class.
/// </summary>
public class PauseWindow : BaseWindowWrapper<PauseWindow>
{
    protected override void InitCtrl() {  }


    protected override void OnOpen()
    {
     
    }


    protected override void OnClose()
    {
        base.OnClose();
    }

    protected override void InitMsg()
    {
    
    }

    protected override void ClearMsg()
    {
    }
}
