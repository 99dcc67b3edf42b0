using System;
using MMO.Client.Pb;
using MMO.Client.Unity;
using MMO.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Core {
    /// <summary>
    /// Empty type with no members.
    /// </summary>
    public class Inventory {
    }
}
