/*
 * Buckets destructible props into a 100 by 100 grid of 10 unit cells by their x and z position.
 * Every 0.1 s it shows only the cells within 7 cells of the local player on each axis. Add files a
 * prop and marks its cell active. UpdateCells first hides cells shown on the last pass that are
 * now out of range, then shows every cell in range and records it for the next pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LevelObjects
{
    public class DestructibleEnvPoolObj : MonoBehaviour
    {
        protected class Cell
        {
            public int x = 0;
            public int y = 0;
            public List<DestructibleEnv> m_arObjects = null;
            public bool m_bIsActive = false;
        }

        private Cell[,] m_arAllDestructible = new Cell[100, 100];
        private List<Cell> m_arActiveCells = new List<Cell>();
        private List<Cell> m_arCurrFrameActiveCells = new List<Cell>();
        static readonly int iCellSize = 10;
        static readonly int iCameraSize = 8;

        public void Add(DestructibleEnv env)
        {
            // The position is cast to int and then divided, so x 57.9 gives 57 / 10, which is cell
            // 5.
            int x = (int)env.transform.position.x / iCellSize;
            int y = (int)env.transform.position.z / iCellSize;

            Cell cell;

            if (m_arAllDestructible[x, y] == null)
            {
                cell = new Cell();
                m_arAllDestructible[x, y] = cell;
                cell.x = x;
                cell.y = y;
            }
            else
            {
                cell = m_arAllDestructible[x, y];
            }

            if (cell.m_arObjects == null)
            {
                cell.m_arObjects = new List<DestructibleEnv>();
            }

            // Each cell enters m_arActiveCells once, and the flag is never cleared, so the list
            // only grows.
            if (cell.m_bIsActive == false)
            {
                m_arActiveCells.Add(cell);
                cell.m_bIsActive = true;
            }

            m_arAllDestructible[x, y].m_arObjects.Add(env);

            env.SetCellPos(x, y);

        }

        public void Remove(DestructibleEnv env)
        {
            // Errors while removing are swallowed, and only the editor logs them.
            try
            {
                m_arAllDestructible[env.CellPosX, env.CellPosY].m_arObjects.Remove(env);
            }
            catch (System.Exception ex)
            {
                if (Application.isEditor)
                {
                    Debug.Log(ex.ToString());
                }
            }
        }


        IEnumerator Start()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.1f);
                UpdateCells();
            }
        }

        void UpdateCells()
        {
            if (Core.Game.Instance.Rules == null) return;
            
            if (Core.Game.Instance.Rules.LocalPlayer == null) return;

            Vector3 vPlayerPos = Core.Game.Instance.Rules.LocalPlayer.transform.position;

            int x = (int)vPlayerPos.x / iCellSize;
            int y = (int)vPlayerPos.z / iCellSize;

            {
                foreach (Cell cell in m_arCurrFrameActiveCells)
                {
                    int dis_x = cell.x - x;
                    int dis_y = cell.y - y;

                    dis_x = dis_x > 0 ? dis_x : -dis_x;
                    dis_y = dis_y > 0 ? dis_y : -dis_y;
                    // A distance of 8 or more on either axis hides the cell: with the player in
                    // cell (20, 20), cell (28, 20) is hidden and (27, 20) stays.
                    if (dis_x >= iCameraSize ||
                        dis_y >= iCameraSize)
                    {
                        EnabledCell(cell, false);
                    }

                }
                m_arCurrFrameActiveCells.Clear();
            }

            // Every cell in range is shown again on each pass, so a 15 by 15 block of cells stays
            // visible around the player.
            foreach (Cell cell in m_arActiveCells)
            {
                int dis_x = cell.x - x;
                int dis_y = cell.y - y;

                dis_x = dis_x > 0 ? dis_x : -dis_x;
                dis_y = dis_y > 0 ? dis_y : -dis_y;
                if (dis_x < iCameraSize &&
                    dis_y < iCameraSize)
                {
                    EnabledCell(cell, true);
                    m_arCurrFrameActiveCells.Add(cell);
                }
            }

        }

        void EnabledCell(Cell cell, bool bEnable)
        {
            foreach (DestructibleEnv env in cell.m_arObjects)
            {
                env.gameObject.SetActive(bEnable);
            }
        }
    }
}
