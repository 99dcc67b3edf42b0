/*
 * Store tile for one bundle with a live countdown. Init hides the tile when the id is missing from
 * the static database. Otherwise it fills the image, name and remaining time and refreshes the
 * timer every second. A click passes the id and end time to the character screen's bundle dialog,
 * and a successful purchase of this bundle hides the tile.
 */
using System;
using Core;
using LevelObjects;
using MMO.Client.Unity.Operations;
using MMO.Common;
using MMO.DbProxy;
using UnityEngine;
using UnityEngine.UI;

public class bundle_item : MonoBehaviour
{

    public Text name;
    public Image image;
    public Text timer;

    private int m_id;
    private long m_ticks;
    private DateTime m_endtime;
    private UI.SelectCharacterScreen m_characterscreen;

    // Use this for initialization
    void Start ()
    {
        m_characterscreen = FindObjectOfType<UI.SelectCharacterScreen>();
	}

    public void OnDestroy()
    {
        Utils.IAP.Instance.onOperationComplete -= OnCompeteBuy;
    }

    public void Init(int id, DateTime end)
    {
        // The subscription is added before the id check, so hidden tiles also listen; OnDestroy
        // removes it.
        Utils.IAP.Instance.onOperationComplete += OnCompeteBuy;
        if (!StaticDb.Instance.bundles.ContainsKey(id))
        {
            this.gameObject.SetActive(false);
            return;
        }

        m_id = id;
        m_endtime = end;

        image.sprite = Factory.Instance.GetBundleSprite(id);
        name.text = StaticDb.Instance.bundles[id].name.Value;

        TimeSpan delta = m_endtime.Subtract(DateTime.Now);
        timer.text = Game.Time2Str((int)delta.TotalSeconds);

        this.gameObject.SetActive(true);
        InvokeRepeating("SecUpdate", .1f, 1f);
    }

    void SecUpdate()
    {
        TimeSpan delta = m_endtime.Subtract(DateTime.Now);
        timer.text = Game.Time2Str((int) delta.TotalSeconds);
    }

    public void OnClick()
    {
        // Relies on Start having found the character screen before the first click.
        m_characterscreen.dlgBundle.Init(m_id, m_endtime);
    }

    void OnCompeteBuy(IOperationHandler handler)
    {
        Cl2Rc_TryBuyBundle.Handler h = handler as Cl2Rc_TryBuyBundle.Handler;

        if (h != null)
        {
            if (h.Response.m_bSuccess)
            {
                // Purchases of other bundles leave this tile visible.
                if (h.Response.m_bundleID == m_id)
                {
                    gameObject.SetActive(false);
                }
            }
        }

    }
}
