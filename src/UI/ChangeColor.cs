/*
 * Keeps a color in sync with red, green, blue and optional alpha sliders. Update rebuilds the
 * color from the sliders every frame, shows each channel as a 0 to 255 integer and paints a
 * preview image at full opacity. Setting CurrColor moves the sliders, so the next Update reads the
 * same color back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
public class ChangeColor : MonoBehaviour 
{
	public Slider m_changeR;
	public Slider m_changeG;
	public Slider m_changeB;
    public Slider m_changeA;
    public Text m_valueR;
    public Text m_valueG;
    public Text m_valueB;
    public Text m_valueA;

    public Image m_valueView;

	Color m_color = Color.white;
	public Color CurrColor
	{
		get {return m_color;}
		set
		{
            m_color = value;
            m_changeR.value = m_color.r;
            m_changeG.value = m_color.g;
            m_changeB.value = m_color.b;
            
            if (m_changeA != null)
                m_changeA.value = m_color.a;
		}
	}

    void Update()
    {
        // With no alpha slider the alpha is fixed at 0.5. For slider values 1, 0.5 and 0 the texts
        // read 255, 127 (0.5 * 255 = 127.5, truncated) and 0.
        m_color = new Color(m_changeR.value, m_changeG.value, m_changeB.value, m_changeA == null ? 0.5f : m_changeA.value);
        m_valueR.text = ((int)(CurrColor.r * 255.0f)).ToString();
        m_valueG.text = ((int)(CurrColor.g * 255.0f)).ToString();
        m_valueB.text = ((int)(CurrColor.b * 255.0f)).ToString();

        if (m_valueA != null)
            m_valueA.text = ((int)(CurrColor.a * 255.0f)).ToString();

        m_valueView.color = new Color(CurrColor.r, CurrColor.g, CurrColor.b, 1);
    }
	
}
}
