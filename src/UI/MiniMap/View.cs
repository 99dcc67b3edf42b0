/*
 * Keeps one minimap marker per SimpleElement, built from m_arPrefabs by tile type and placed on
 * the layer given by m_iLayerId. Tiles map to grid cells by dividing world x and z by the map cell
 * size. SetPos turns a cell into a marker position, mirroring the map for Team1. SetTeam stores
 * the team and repositions every marker.
 */
using System.Collections.Generic;
using EntryPoint;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MiniMap
{
    public class TileInfo
    {
        public RectTransform m_element;
    }

    public class View : MonoBehaviour
    {
        public RectTransform[] m_arPrefabs;
        public RectTransform[] m_layers;
        public CanvasScaler m_scaler;

        public int m_iCellSize = 10;

        int m_iTeam;

        /// <summary>
        /// Disabled tiles keep their entry with an inactive marker; only OnDestroyTile removes
        /// entries.
        /// </summary>
        Dictionary<SimpleElement, TileInfo> m_arTiles = new Dictionary<SimpleElement, TileInfo>();

        public void OnEnableTile(SimpleElement tile)
        {
            TileInfo el = null;
            // The first enable builds the marker; later enables only reactivate it.
            if (m_arTiles.TryGetValue(tile, out el) == false)
            {
                RectTransform rt = GetComponent<RectTransform>();

                TileInfo info = new TileInfo();
                m_arTiles.Add(tile, info);
                int xx = (int)(tile.transform.position.x / Core.Game.Instance.Rules.Map.cellSize);
                int yy = (int)(tile.transform.position.z / Core.Game.Instance.Rules.Map.cellSize);

                info.m_element = Instantiate(m_arPrefabs[(int)tile.m_eType]);

                info.m_element.SetParent(m_layers[tile.m_iLayerId], false);

                info.m_element.transform.localScale = Vector3.one;
                if (info.m_element.GetComponent<Image>() != null)
                    info.m_element.GetComponent<Image>().color = info.m_element.GetComponent<Image>().color * tile.m_color;
                SetPos(tile, info);
            }
            else
            {
                if (el.m_element != null)
                    el.m_element.gameObject.SetActive(true);
            }
        }

        public void OnDisableTile(SimpleElement tile)
        {
            TileInfo el = null;
            if (m_arTiles.TryGetValue(tile, out el) == true)
            {
                if (el.m_element != null)
                    el.m_element.gameObject.SetActive(false);
            }
        }

        public void OnDestroyTile(SimpleElement tile)
        {
            TileInfo el = null;
            // The entry leaves the dictionary with its marker, so a rebuild does not place it.
            if (m_arTiles.TryGetValue(tile, out el) == true)
            {
                if (el.m_element != null)
                    AppEntry.DestroyGameObject(el.m_element.gameObject);
                m_arTiles.Remove(tile);
            }
        }

        public void SetTeam(int iTeam)
        {
            m_iTeam = iTeam;
            RebuildMap();
        }

        public void RebuildMap()
        {
            foreach (var it in m_arTiles)
            {
                SetPos(it.Key, it.Value);
            }
        }

        public void UpdatePos(SimpleElement tile)
        {
            TileInfo el = null;
            if (m_arTiles.TryGetValue(tile, out el) == true)
            {
                SetPos(tile, el);
            }
        }

        void SetPos(SimpleElement tile, TileInfo tileInfo)
        {
            int xx = (int)(tile.transform.position.x / Core.Game.Instance.Rules.Map.cellSize);
            int yy = (int)(tile.transform.position.z / Core.Game.Instance.Rules.Map.cellSize);

            if (m_iTeam == MMO.Common.TEAM.Team1)
            {
                yy = Core.Game.Instance.Rules.Map.height - yy - 1;
                xx = Core.Game.Instance.Rules.Map.width - xx - 1;
            }

            // Grid z becomes screen x and grid x becomes downward screen y: cell x 2, z 5 with
            // m_iCellSize 10 lands at (50, -20). For Team1 on a 64 by 64 map, the same cell
            // mirrors to x 61, z 58 and lands at (580, -610).
            tileInfo.m_element.localPosition = new Vector3(yy * m_iCellSize, -xx * m_iCellSize, 0);
        }
    }
}
