using UnityEngine;

/// <summary>
/// A tap on a castle or carrier model sends its message with the model's id.
/// </summary>
public class ModelClickProxy : MonoBehaviour {
    SendType type;
    int id;

    public void Set(SendType _type, int _id) {
        type = _type;
        id = _id;
    }

    void OnMouseDown() {
        Send.SendMsg(type, id);
    }
}
