/*
 * Replays server position updates for a remote item as a queue of timed steps, easing the
 * transform toward each target in FixedUpdate instead of moving it through the controller.
 * OnItemMoved appends a step with the server's duration, or snaps and clears the queue when there
 * is no local player or the item is not in game. A growing backlog speeds playback, and more than
 * 100 queued steps snaps to the latest server position.
 */
using System.Collections.Generic;
using MMO.Common;
using MMO.Common.NetData;
using UnityEngine;

namespace Core {
    public class ForeignMovement : BaseVehicleMovement {
        private float m_moveReqTime;
        private List<HistoryStep> m_arSteps = new List<HistoryStep>();
        private Vector3 m_currStepBeginPos = Vector3.zero;

        public void OnItemJump() {
            RequestJump();
        }

        private class HistoryStep {
            public Vector3 m_targetPos;
            public float m_timeInStep;
            public float m_stateLength;
        }

        public override void FixedUpdate() {
            m_stayOnStair = false;

            if (this.ItemView == null) {
                return;
            }

            if (this.ItemView.Item.State != EItemStates.InGame) {
                m_arSteps.Clear();
                return;
            }

            // Up to 10 steps can finish per tick; playback runs 1.1x past 3 queued steps, 1.2x
            // past 10 and 1.5x past 20.
            for (int k = 0; k < 10; k++) {
                if (m_arSteps.Count == 0) {
                    break;
                }

                float boost = 1.0f;
                if (m_arSteps.Count > 3) {
                    boost = 1.1f;
                }

                if (m_arSteps.Count > 10) {
                    boost = 1.2f;
                }

                if (m_arSteps.Count > 20) {
                    boost = 1.5f;
                }

                if (m_arSteps.Count > 100) {
                    this.ItemView.transform.position = m_serverPos;
                    m_arSteps.Clear();
                    return;
                }

                HistoryStep step = m_arSteps[0];
                float oldTime = step.m_timeInStep;
                step.m_timeInStep += Time.fixedDeltaTime * boost;

                // A step with no positive duration counts as already finished.
                float lerpTime = 2;

                if (step.m_stateLength > 0) {
                    lerpTime = (step.m_timeInStep / step.m_stateLength);
                }
                

                // A finished step is dropped only while another waits, so the last target stays
                // and the item keeps easing onto it.
                if (lerpTime > 1.0f && m_arSteps.Count > 1) {
                    m_arSteps.RemoveAt(0);
                } else {
                    // Moves a fixed share of the gap each tick, e.g. a 0.02 s tick times 8 gives
                    // 16%.
                    this.ItemView.transform.position =
                        Vector3.Lerp(this.ItemView.transform.position, step.m_targetPos, Time.fixedDeltaTime * 8);
                    
                    if (step.m_stateLength > 0) {
                        CurrSpeed = (step.m_targetPos - this.ItemView.transform.position) / step.m_stateLength;
                    } else {
                        CurrSpeed = Vector3.zero;
                    }

                    // Speeds under 1 unit per second read as zero.
                    if (CurrSpeed.sqrMagnitude < 1) {
                        CurrSpeed = Vector3.zero;
                    }

                    this.m_requestMove = 0.5f;

                    break;
                }
            }
        }

        /// <summary>
        /// Empty so the base controller movement never runs for remote items.
        /// </summary>
        protected override void UpdateMove() {
        }


        public void OnItemMoved(ItemMoved moved) {
            this.m_moveReqTime = Time.time;

            m_serverPos = new Vector3(moved.m_position.x, moved.m_position.y, moved.m_position.z);

            if (Game.Instance.Rules.LocalPlayer == null) {
                this.ItemView.transform.position = m_serverPos;
                m_arSteps.Clear();
                return;
            }

            if (this.ItemView.Item.State != EItemStates.InGame) {
                this.ItemView.transform.position = m_serverPos;
                m_arSteps.Clear();
                return;
            }

            HistoryStep step = new HistoryStep();
            step.m_stateLength = moved.m_dt;
            step.m_targetPos = m_serverPos;
            step.m_timeInStep = 0;
            m_arSteps.Add(step);
        }
    }
}
