using UnityEngine;

/// <summary>
/// The UI root; its camera draws the UI.
/// </summary>
public class GUIRoot : MonoBehaviour
{
    static GUIRoot s_instance;

    void Awake()
    {
        s_instance = this;
    }

    public static Camera GetUICamera()
    {
        return s_instance.GetComponent<Camera>();
    }
}
