/*
 * Moves a vehicle's CharacterController each frame from requested speed, turn and look values, and
 * from server position and heading targets. Request methods change a value and bump a revision
 * counter only past a 0.01 dead zone, so subclasses can send just the real changes. Update turns
 * the view toward the look, then UpdateMove takes one frame's displacement from CalcMotion:
 * gravity or stair climbing, hover lift, jump lift, and travel along the heading plus a pull
 * toward a predicted position. Init must run first, since the movement code reads the item view
 * and controller it stores.
 */
using System;
using MMO.Common;
using UnityEngine;

namespace Core {
    public class BaseVehicleMovement : IMovementController {
        protected const float JUMP_POWER = 17.0f;

        protected LevelObjects.ItemView m_itemView;
        /// <summary>
        /// Normalized forward speed, overwritten by SetServerMoveTarget with the server's speed.
        /// </summary>
        protected float m_requestMove = 0;
        protected float m_requestRotate = 0;
        protected bool m_requestJump;

        protected Vector3 m_requestLook = new Vector3(0, 0, 1);
        protected CharacterController m_characterController;
        protected int m_requestRevisionId = 0;
        protected int m_requestLoockRevisionId = 0;

        protected Vector3 m_serverPos = Vector3.zero;
        /// <summary>
        /// Unit heading in the XZ plane; all horizontal travel in CalcMotion follows it.
        /// </summary>
        protected Vector3 m_serverMoveDir = Vector3.forward;
        /// <summary>
        /// Reset to each server position, then advanced along the heading every CalcMotion frame to
        /// predict where the server copy is now.
        /// </summary>
        protected Vector3 m_interpolateTargetPos = Vector3.zero;
        protected float m_serverPosTime = 0;

        /// <summary>
        /// Set by OnControllerColliderHit during CharacterController.Move and cleared in UpdateMove
        /// after CalcMotion reads it but before the next Move, so each frame sees hits from the
        /// previous move.
        /// </summary>
        protected bool m_stayOnStair;
        private Vector3 m_addStairMove = Vector3.zero;

        private float m_jumpSpeed;

        /// <summary>
        /// Seconds of unbroken grounding; any airborne frame resets it.
        /// </summary>
        private float m_inGroundTime;

        public LevelObjects.ItemView ItemView {
            get { return this.m_itemView; }
        }

        public float OldRequestMove {
            get { return this.m_requestMove; }
        }

        public bool IsStayOnStair {
            get { return m_stayOnStair; }
        }

        public float CurrRotation { get; set; }

        public bool IsGrounded {
            get {
                if (m_characterController == null) {
                    return true;
                }

                return m_characterController.isGrounded || m_stayOnStair;
            }
        }

        public Vector3 CurrSpeed { get; protected set; }

        public bool InParachuteMode { get; private set; }

        protected bool IsCanMove { get; set; }

        public bool NetworkProblems { get; protected set; }
        
        public bool FlyMode { get; set; }

        public void Init(LevelObjects.ItemView itemView, CharacterController controller) {
            this.m_itemView = itemView;
            this.m_characterController = controller;
            this.IsCanMove = true;
            this.NetworkProblems = false;
        }

        public void SetParachuteMode(bool enable) {
            this.InParachuteMode = enable;
        }

        public virtual void FixedUpdate() {
        }

        public void RequestLoock(Vector3 vPoint) {
            vPoint.Normalize();

            if (Vector3.Distance(m_requestLook, vPoint) > 0.01f) {
                m_requestLook = vPoint;
                m_requestLoockRevisionId++;
            }
        }

        /// <summary>
        /// Allowed only on the ground or under the parachute; sets the one-shot flag PlayerMovement
        /// sends to the server and the speed CalcMotion turns into lift.
        /// </summary>
        public bool RequestJump() {
            if (m_characterController == null) {
                return false;
            }

            bool jump = m_characterController.isGrounded;
            if (!jump && InParachuteMode) {
                jump = true;
            }

            if (!jump) {
                return false;
            }

            this.m_requestJump = true;
            this.m_jumpSpeed = JUMP_POWER;
            return true;
        }

        public void RequestMove(float normSpeed) {
            if (Math.Abs(m_requestMove - normSpeed) > 0.01f) {
                m_requestMove = normSpeed;
                m_requestRevisionId++;
            }
        }

        public void RequestRotate(float normSpeed) {
            if (Math.Abs(m_requestRotate - normSpeed) > 0.01f) {
                m_requestRotate = normSpeed;
                m_requestRevisionId++;
            }
        }

        /// <summary>
        /// Also snaps the prediction to the new position, discarding what it had built up.
        /// </summary>
        public void SetServerMoveTarget(Vector3 serverPos, float serverSpeed) {
            m_serverPos = serverPos;
            m_serverPosTime = Time.time;
            m_interpolateTargetPos = m_serverPos;
            m_requestMove = serverSpeed;
        }

        /// <summary>
        /// Reads rotate as radians from +Z toward +X: 0 gives (0,0,1), pi/2 gives (1,0,0).
        /// </summary>
        public void SetServerRotateTarget(float rotate) {
            m_serverMoveDir = new Vector3((float) Math.Sin(rotate), 0.0f,
                                          (float) Math.Cos(rotate));
        }

        /// <summary>
        /// Dead items stay frozen. CurrSpeed is read after the move so it holds this frame's
        /// controller velocity.
        /// </summary>
        public virtual void Update() {
            if (this.ItemView.Item.State == EItemStates.Dead) {
                return;
            }

            this.UpdateLook();
            this.UpdateRotate();
            this.UpdateMove();

            if (m_characterController != null) {
                CurrSpeed = m_characterController.velocity;
            }
        }

        /// <summary>
        /// CalcMotion adds this gap times the frame time, closing part of it each frame.
        /// </summary>
        protected virtual Vector3 CalcMissVec() {
            return this.m_interpolateTargetPos - this.m_itemView.transform.position;
        }

        /// <summary>
        /// Only remote items turn here, easing by 10 times the frame time, e.g. about 20% of the
        /// remaining angle at 50 fps.
        /// </summary>
        private void UpdateLook() {
            if (this.m_itemView.Item.IsMine) {
                return;
            }

            Vector3 vTartetPos = m_requestLook;
            vTartetPos.y = 0;
            vTartetPos.Normalize();

            Quaternion targetRot = Quaternion.LookRotation(vTartetPos);
            this.m_itemView.transform.rotation = Quaternion.Lerp(
                this.m_itemView.transform.rotation, targetRot, Time.deltaTime * 10);
        }

        private void UpdateRotate() {
        }

        /// <summary>
        /// Runs after animation so the twist sticks: each aim bone turns about its local Y by the
        /// look's y component read as radians, e.g. 0.5 gives -28.6 degrees.
        /// </summary>
        public virtual void LateUpdate() {
            if (this.ItemView == null) {
                return;
            }

            foreach (Transform aimBone in this.ItemView.View.m_aimBones) {
                aimBone.transform.rotation = aimBone.transform.rotation *
                                             Quaternion.Euler(0, -this.m_requestLook.y * Mathf.Rad2Deg, 0);
            }
        }

        /// <summary>
        /// Any contact with a collider on layer 8 sets the stair flag for the next CalcMotion.
        /// </summary>
        public void OnControllerColliderHit(ControllerColliderHit hit) {
            var collider = hit.collider;
            if (collider == null || collider.gameObject.layer != 8) {
                return;
            }

            m_stayOnStair = true;
        }

        protected virtual Vector3 CalcMotion() {
            // gravity
            Vector3 motion = Vector3.zero;
            // Off a stair, gravity acts at 45% strength under the parachute; on a stair it is
            // replaced by an upward climb at the requested speed plus 15% of that speed along the
            // heading.
            if (!m_stayOnStair) {
                motion = (InParachuteMode ? Physics.gravity * 0.45f : Physics.gravity) * Time.deltaTime;
            } else {
                motion = (new Vector3(0, 1, 0)) * Time.deltaTime * m_requestMove * m_itemView.MoveSpeed +
                         0.15f * m_serverMoveDir * Time.deltaTime * m_requestMove * m_itemView.MoveSpeed;
            }

            RaycastHit hit;
            // A 14-unit downward ray against layer mask 1 adds 15 units per second of lift below
            // 10 units, fading linearly to zero at 14; e.g. a hit at 12 gives factor 0.5 and 7.5.
            // No hit, no lift.
            if (FlyMode) {
                if (Physics.Raycast(this.ItemView.transform.position, -Vector3.up, out hit, 14, 1)) {
                    if (hit.distance < 10) {
                        motion += Vector3.up * 15 * Time.deltaTime;
                    } else {
                        var factor = 1 - (hit.distance - 10) / 4.0f;
                        motion += Vector3.up * 15 * factor * Time.deltaTime;
                    }
                }
            }
              

            if (!IsCanMove) {
                return motion;
            }

            var speedFactor = 1.0f;
            if (InParachuteMode) {
                speedFactor = 2.0f;
            }

            this.m_interpolateTargetPos = this.m_interpolateTargetPos + m_serverMoveDir * Time.deltaTime *
                                          this.m_requestMove * this.m_itemView.MoveSpeed;

            Vector3 missVec = this.CalcMissVec();
            // E.g. MoveSpeed 5, request 1 and a 0.02 s frame give 0.1 units along the heading,
            // doubled under the parachute, plus 2% of the gap to the prediction.
            Vector3 vMove = m_serverMoveDir * Time.deltaTime * this.m_requestMove * this.m_itemView.MoveSpeed *
                            speedFactor
                            + missVec * Time.deltaTime;

            // A rising jump skips the ground checks. The speed drops by JUMP_POWER per second, so
            // a jump lasts about one second. Under the parachute the jump does not rise and is
            // not kept for later.
            if (m_jumpSpeed > 0) {
                if (!InParachuteMode) {
                    motion += Vector3.up * m_jumpSpeed * Time.deltaTime;
                    m_jumpSpeed -= JUMP_POWER * Time.deltaTime;
                    return vMove + motion;
                }
                m_jumpSpeed = 0;
            }

            if (m_characterController.isGrounded) {
                m_inGroundTime += Time.deltaTime;
            } else {
                m_inGroundTime = 0;
            }

            // Leaves parachute mode only after more than 0.5 s grounded below height 30.
            if (InParachuteMode && m_inGroundTime > 0.5f) {
                if (m_itemView.transform.position.y < 30) {
                    this.m_itemView.SetParachuteMode(false);
                }
            }

            // In free fall without a parachute, horizontal input is ignored.
            if (!m_characterController.isGrounded && !m_stayOnStair && !InParachuteMode) {
                return motion;
            }

            bool bStopMove = Mathf.Abs(this.m_requestMove) < 0.01f;

            if (bStopMove) {
                return motion;
            }


            if (Time.deltaTime - m_serverPosTime > 1.0f) {
                this.m_requestMove = 0;
                this.m_itemView.transform.position = this.m_serverPos;
                return motion;
            }

            return vMove + motion;
        }

        /// <summary>
        /// Owned or visible items move through the controller; others skip physics and sit on the
        /// last server position.
        /// </summary>
        protected virtual void UpdateMove() {
            if (this.ItemView.Item.IsMine || this.ItemView.View.IsVisible) {
                Vector3 vMove = CalcMotion();
                m_stayOnStair = false;

                this.m_characterController.Move(vMove);
            } else {
                this.ItemView.transform.position = this.m_serverPos;
            }
        }
    }
}
