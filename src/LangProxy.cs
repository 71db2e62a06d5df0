/*
 * Shows a UI Text through a lookup key and reapplies it with objs whenever a LangChange message
 * arrives; it registers on wake and unregisters on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class LangProxy : MonoBehaviour {
    public string key = "";
    public object[] objs;
    private string langKey;
    private int fontSize = 0;
    private Text txt;
    void Awake() {
        txt = gameObject.GetComponent<Text>();
        fontSize = txt.fontSize;
        // The authored text is captured before SetText replaces it, so refreshes reuse it as the
        // key.
        langKey = string.IsNullOrEmpty(key) ? txt.text : key;
        txt.SetText(langKey, objs);

        Send.RegisterMsg(SendType.LangChange, OnLangChange);
    }

    void OnLangChange(params object[] objs) {
        txt.SetText(string.IsNullOrEmpty(key) ? langKey : key, this.objs);
    }

    void OnDestroy() {
        Send.UnregisterMsg(SendType.LangChange, OnLangChange);
    }
}
