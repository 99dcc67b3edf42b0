/*
 * Base for effect assets that TextEffectsPlayer runs on a Text label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utils.UiAnim
{
    public abstract class TextChangeEffect: ScriptableObject
    {
        public abstract void Play( Text source );
        public abstract void Stop();
    }
}
