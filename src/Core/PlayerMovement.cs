/*
 * Drives the locally owned vehicle: each Update sends throttled move, look and jump requests to
 * the server, treats the current position as the server position, and turns the rotate request
 * into the heading before the base movement runs. It drops the catch-up correction, so the local
 * item follows input alone, and it blocks movement while move replies are missing.
 */
using System;
using MMO.Common;
using MMO.Common.NetData;
using UnityEngine;

namespace Core {
    public class PlayerMovement : BaseVehicleMovement {
        private float m_oldRequestTime = 0.0f;
        private float m_oldLookRequest = 0.0f;

        private int m_oldSendingRevisionId = -1;
        private int m_oldSendingLookRevisionId = -1;

        /// <summary>
        /// Snaps straight to the flattened look direction, then the base twists the aim bones.
        /// </summary>
        public override void LateUpdate() {
            Vector3 vTartetPos = m_requestLook;
            vTartetPos.y = 0;
            vTartetPos.Normalize();

            Quaternion targetRot = Quaternion.LookRotation(vTartetPos, Vector3.up);
            if (this.m_itemView != null) {
                this.m_itemView.transform.rotation = targetRot;
            }


            base.LateUpdate();
        }

        public override void Update() {
            UpdateRequests();

            m_serverPos = this.m_itemView.transform.position;
            SetServerRotateTarget(this.m_requestRotate);

            base.Update();
        }

        protected override Vector3 CalcMissVec() {
            return Vector3.zero;
        }

        private void UpdateRequests() {
            // Move reports go out at most every 0.1 s with the elapsed time and current position,
            // and only while in game and allowed to move.
            float sendedTime = Time.time - m_oldRequestTime;
            if (sendedTime > 0.1f) {
                if (this.ItemView.Item.State == EItemStates.InGame) {
                    if (this.IsCanMove) {
                        this.ItemView.Item.RequestMove(sendedTime, sendedTime,
                                                       this.m_itemView.transform.position);

                        m_oldSendingRevisionId = m_requestRevisionId;
                        m_oldRequestTime = Time.time;
                    }
                }
            }
            
            
            // More than 20 lost move frames and over 2 s since the last success blocks movement;
            // this is rechecked every frame, so the send above uses the previous frame's value.
            if (Game.Instance.NetGame.LostMoveFrame > 20 &&
                (Time.time - Game.Instance.NetGame.MoveSuccessTime) > 2.0f) {
                IsCanMove = false;
                this.NetworkProblems = true;
            } else {
                IsCanMove = true;
                this.NetworkProblems = false;
            }

            // Look changes go out at most every 0.2 s; the -1 starting revision makes the first
            // look send too.
            if (m_requestLoockRevisionId != m_oldSendingLookRevisionId &&
                (Time.time - m_oldLookRequest) > 0.2f) {
                this.ItemView.Item.RequestLookToPoint(m_requestLook);
                m_oldSendingLookRevisionId = m_requestLoockRevisionId;
                m_oldLookRequest = Time.time;
            }

            if (m_requestJump) {
                this.ItemView.Item.RequestJump();
                m_requestJump = false;
            }
        }
    }
}
