// Stand-in for Fabric Answers, an analytics service that is not rebuilt: every event is written
// to the Unity log and nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes)
        {
            string attributes = customAttributes == null ? "" : string.Join(", ", customAttributes.Select(kv => kv.Key + "=" + kv.Value));
            Debug.Log("Answers event " + eventName + " " + attributes);
        }

        public static void LogPurchase(decimal? itemPrice, string currency, bool? success, string itemName, string itemType, string itemId, Dictionary<string, object> customAttributes)
        {
            string attributes = customAttributes == null ? "" : string.Join(", ", customAttributes.Select(kv => kv.Key + "=" + kv.Value));
            Debug.Log("Answers purchase " + itemId + " " + itemPrice + " " + currency + " success=" + success + " " + attributes);
        }
    }
}
