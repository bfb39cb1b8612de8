/*
 * Static entry point that forwards to the ToolTips component on this object, captured in Awake,
 * which must run before any static call.
 */
using UnityEngine;

public class TopTipsManager : MonoBehaviour {
    static ToolTips m_instance;

    void Awake() {
        m_instance = GetComponent<ToolTips>();
    }

    public static void Show(eToolTipsAlignment alignment, Vector3 pos, string msg) {
        m_instance.Show(alignment,pos,msg);
    }

    public static void Hide() {
        m_instance.Hide();
    }

    public static bool IsVisible {
        get {return m_instance.IsVisible;}
    }
}
