/*
 * Holds the UI references for one bundle dialog row, which BundleDlg clones and fills for each
 * entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class bundledlg_item : MonoBehaviour
{

    public Image image;
    public Text name;
    public Text count;

    public GameObject price;
    public Text textPrice;

    public GameObject IconPrice;
    
    public GameObject imgHardPrice;
    public GameObject imgSoftPrice;
    public GameObject strikePrice;
}
