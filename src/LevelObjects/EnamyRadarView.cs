/*
 * Blinks the object's mesh forever from Start: each cycle leaves it visible for half a second,
 * then hidden for five seconds.
 */
using System.Collections;
using UnityEngine;

namespace LevelObjects
{
    public class EnamyRadarView : MonoBehaviour
    {
        void Start()
        {
            StartCoroutine(AnimateView());
        }

        IEnumerator AnimateView()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                GetComponent<MeshRenderer>().enabled = false;
                yield return new WaitForSeconds(5);
                GetComponent<MeshRenderer>().enabled = true;
            }
        }
    }
}
