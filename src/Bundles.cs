/*
 * Passes the starter and rotating bundle ids and end times to their two tiles, each of which then
 * shows or hides itself.
 */
using StaticData;
using UnityEngine;

public class Bundles : MonoBehaviour
{
    public bundle_item starterBundle;
    public bundle_item rotateBundle;

    void Start () {
    }

    public void Init(int starterID, System.DateTime starterEndTime, int rotateID, System.DateTime rotateEndTime)
    {
        starterBundle.Init(starterID, starterEndTime);
        rotateBundle.Init(rotateID, rotateEndTime);
    }
}
