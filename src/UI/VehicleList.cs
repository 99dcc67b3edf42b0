/*
 * Declares the inspector references for a vehicle selection panel. These are a scroll content area
 * filled from an element prefab; start, buy, ready and group-start buttons; a price label; and
 * fill-and-value pairs for four stats. Beyond these references it keeps only an element list, the
 * current selection and an audio source.
 */
using System.Collections.Generic;
using LevelObjects;
using MMO;
using Reseption;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI
{
    public class VehicleList : MonoBehaviour
    {
        public RectTransform m_content;
        public VehicleListElement m_elementPrefab;
        public SelectCharacterScreen m_root;
        public Button m_startBtn, m_buyBtn;
        public Text m_tankPrice;

        public Transform m_processingScreen;
        public Material m_disableMat;
        public ScrollRect m_rect;
        private VehicleListElement m_currentSelected;

        public Transform m_buyMoneyDlgPref;
        public Button m_readyBtn, m_notReadyBtn,m_startGroupBtn;
        public Transform m_ready;

        /// <summary>
        /// Nothing in this class adds to this list.
        /// </summary>
        List<VehicleListElement> m_arList = new List<VehicleListElement>();

        //renadrer prew
        public Image m_rpHpFill;
        /// <summary>
        /// Each Image and Text pair shows one stat as a bar fill and as a number: HP, speed, attack
        /// speed and damage.
        /// </summary>
        public Text m_rpHpValue;
        public Image m_rpSpeedFill;
        public Text m_rpSpeedValue;
        public Image m_rpAttackSpeedFill;
        public Text m_rpAttackSpeedValue;
        public Image m_rpDamageFill;
        public Text m_rpDamageValue;

        public Transform m_messagesView;

        AudioSource m_audio;

    }
}
