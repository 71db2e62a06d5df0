/// <summary>
/// How a window appears: None at once, Scale growing from nothing over WindowInfo.animTime. Saved
/// in window prefabs, so None stays 0.
/// </summary>
public enum OpenAnimType
{
    None = 0,
    Scale
}
