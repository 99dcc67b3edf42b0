using System;
using UnityEngine;

namespace LevelObjects
{
    /// <summary>
    /// Icons of a chest: closed in the slots and dialogs, open in the reward dialog.
    /// </summary>
    [Serializable]
    public class BoxInfo
    {
        public Sprite sprite;
        public Sprite openSprite;
    }

    /// <summary>
    /// Name and colour of an item grade (common, rare, epic).
    /// </summary>
    [Serializable]
    public class GradeInfo
    {
        public string m_name;
        public Color m_color;
    }

    /// <summary>
    /// An emoji by its tag; some are not shown to the enemy team.
    /// </summary>
    [Serializable]
    public struct EmojiInfo
    {
        public string m_tag;
        public Sprite m_sprite;
        public bool m_visible2Enamy;
    }

    /// <summary>
    /// A prefab that Factory.InstanceObject finds by name.
    /// </summary>
    [Serializable]
    public class ObjectInfo
    {
        public string m_strName;
        public Transform m_prefab;
    }

    /// <summary>
    /// Icon of a custom item (hat or parachute) by its static-data id.
    /// </summary>
    [Serializable]
    public class CustomItem
    {
        public int id;
        public Sprite sprite;
    }

    /// <summary>
    /// Picture of a bundle by its static-data id.
    /// </summary>
    [Serializable]
    public class Bundle
    {
        public int id;
        public Sprite sprite;
    }

    /// <summary>
    /// Icon of a vehicle by its static-data id.
    /// </summary>
    [Serializable]
    public class Vehicle
    {
        public int id;
        public Sprite sprite;
    }
}
