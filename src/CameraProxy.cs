/// <summary>
/// The z range, set in the scene, that a dragged camera or carrier may move in.
/// </summary>
public class CameraProxy : SingletonMonoBehavior<CameraProxy>
{
    public float minPosZ;
    public float maxPosZ;
}
