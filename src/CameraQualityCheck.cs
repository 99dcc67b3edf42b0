/*
 * Turns the shadow projector on or off from the saved render quality setting. When shadows start
 * enabled, it checks the smoothed frame rate every 5 seconds after a 2 second wait, hiding the
 * projector below 20 fps and restoring it above 30 fps.
 */
using UnityEngine;

public class CameraQualityCheck : MonoBehaviour
{
    public Transform m_projector;

    private int m_quality;
    private bool m_showShadows;

    void Start()
    {
        UpdateQuality();
        if (m_showShadows)
        {
            InvokeRepeating("CheckShadows", 2, 5f);
        }
    }

    public void UpdateQuality()
    {
        m_quality = PlayerPrefs.GetInt(Core.GameSettings.PlayerPrefs_RenderQuality,
                            Core.GameSettings.GetDefaultRenderQuality());
        if (m_quality == 2) // low
        {
            m_projector.gameObject.SetActive(false);
            m_showShadows = false;
        }
        else // common
        {
            m_projector.gameObject.SetActive(true);
            m_showShadows = true;
        }
    }

    void CheckShadows()
    {
        float fps = 1.0f / Time.smoothDeltaTime;
        // Between 20 and 30 fps the projector keeps its current state.
        if (fps < 20.0f)
        {
            m_projector.gameObject.SetActive(false);
        }
        else if (fps > 30.0f && m_showShadows == true)
        {
            m_projector.gameObject.SetActive(true);
        }
    }

}
