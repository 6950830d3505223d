/*
 * Moves a transform to one of several target transforms, position and rotation together. SetTarget
 * picks an index and GoToTarget starts the move on a later Update while idle. CalcSpeed gives each
 * axis a fixed speed so that every axis covers its distance in the target's TraversalTime. Each
 * frame RotateToTarget and MoveToTarget step toward the target. When both report done, the object
 * is exactly at the target and OnArrived fires.
 */
using UnityEngine;
using System;

namespace Ixrito.Tools.Motion
{
    public class Mover : MonoBehaviour
    {
        private enum STATE
        {
            LIMBO,
            IDLE,
            MOVING_TO_TARGET
        };

        /// <summary>
        /// Fires once for each completed move, after both position and rotation are done.
        /// </summary>
        public Action OnArrived;

        /// <summary>
        /// When set, moves ignore Time.timeScale and keep running while time is scaled to zero.
        /// </summary>
        public bool UnscaledTime;
        
        [SerializeField]
        private Transform _objectToMove;

        public Transform[] Target;

        /// <summary>
        /// TraversalTime[i] is the duration in seconds of a move to Target[i]. Both arrays are
        /// indexed by the same target number.
        /// </summary>
        public float[] TraversalTime;

        protected Vector3 _moveSpeed;
        protected Vector3 _turnSpeed;

        private bool _go;
        private int _newTarget;
        /// <summary>
        /// Stays -1 until the first move starts.
        /// </summary>
        private int _currentTarget = -1;
        private STATE _state;

        /// <summary>
        /// Jumps there at once and bypasses the state machine. Invalid indices are ignored, and the
        /// target used by later moves does not change.
        /// </summary>
        public void SnapToTarget( int targetIndex )
        {
            if( (_objectToMove==null) || (Target==null) || targetIndex<0 || Target.Length<=targetIndex )
                return;

            _objectToMove.position = Target[targetIndex].position;
            _objectToMove.rotation = Target[targetIndex].rotation;
        }

        /// <summary>
        /// Only records the index. It takes effect when a GoToTarget is processed in IDLE, so
        /// calling it mid-move does not redirect the current move.
        /// </summary>
        public void SetTarget( int targetIndex )
        {
            _newTarget = targetIndex;
        }

        public void SetTarget( CAMERA_POSITION target )
        {
            // The enum value is used directly as an index into Target.
            SetTarget( (int)target );
        }

        /// <summary>
        /// A call made during a move stays pending. When the move ends, the next frame starts
        /// another move to whatever target is set then.
        /// </summary>
        public void GoToTarget()
        {
            _go = true;
        }

        private void Update()
        {
            bool turnComplete = false;

            switch( _state )
            {
            // LIMBO only lasts one frame, so a GoToTarget made at startup is handled on the second
            // frame.
            case STATE.LIMBO:
                _state = STATE.IDLE;
                break;
            case STATE.IDLE:
                if( _go )
                {
                    _go = false;
                    _currentTarget = _newTarget;
                    CalcSpeed();
                    _state = STATE.MOVING_TO_TARGET;
                }
                break;
            case STATE.MOVING_TO_TARGET:
                // Rotation is run on its own line so it still steps while the move has not
                // finished.
                turnComplete = RotateToTarget();

                // Both steps must finish in the same frame, so the move ends only when position
                // and rotation are both done.
                if( MoveToTarget() && turnComplete )
                {
                    if( OnArrived!=null )
                        OnArrived();
                    _state = STATE.IDLE;
                }
                break;
            }
        }

        /// <summary>
        /// Speeds come from the pose at the moment the move starts. Moving from x = 0 to x = 10
        /// with a TraversalTime of 2 gives 5 units per second on x.
        /// </summary>
        private void CalcSpeed()
        {
            Vector3 from, to, now, targetAngles;
            float velocityBuffer = 0.01f;
            _moveSpeed = Vector3.zero;
            _turnSpeed = Vector3.zero;

            from = _objectToMove.position;
            now = _objectToMove.rotation.eulerAngles;
            to = Target[_currentTarget].position;
            targetAngles = Target[_currentTarget].rotation.eulerAngles;

            float d;

            d = to.x-from.x;
            _moveSpeed.x = Mathf.Abs( d / TraversalTime[_currentTarget] );
            d = to.y-from.y;
            _moveSpeed.y = Mathf.Abs( d / TraversalTime[_currentTarget] );
            d = to.z-from.z;
            _moveSpeed.z = Mathf.Abs( d / TraversalTime[_currentTarget] );

            // Angles take the short way round. Going from 350 to 10 is +20, not -340.
            d = ShortestAngleDistance( now.x, targetAngles.x );
            _turnSpeed.x = Mathf.Abs( d / TraversalTime[_currentTarget] );
            d = ShortestAngleDistance( now.y, targetAngles.y );
            _turnSpeed.y = Mathf.Abs( d / TraversalTime[_currentTarget] );
            d = ShortestAngleDistance( now.z, targetAngles.z );
            _turnSpeed.z = Mathf.Abs( d / TraversalTime[_currentTarget] );

            // Speeds below 0.01 are raised to 0.01. An axis whose distance is zero, or nearly
            // zero, still closes a leftover gap instead of stalling with a speed of 0.
            if( _turnSpeed.x<velocityBuffer)
                _turnSpeed.x = velocityBuffer;
            if( _turnSpeed.y<velocityBuffer)
                _turnSpeed.y = velocityBuffer;
            if( _turnSpeed.z<velocityBuffer)
                _turnSpeed.z = velocityBuffer;

            if( _moveSpeed.x<velocityBuffer)
                _moveSpeed.x = velocityBuffer;
            if( _moveSpeed.y<velocityBuffer)
                _moveSpeed.y = velocityBuffer;
            if( _moveSpeed.z<velocityBuffer)
                _moveSpeed.z = velocityBuffer;
        }

        private bool MoveToTarget()
        {
            bool finished = true;
            Vector3 movement, now, diff;
            Vector3 move = Vector3.zero;

            float delta;
            if( UnscaledTime )
                delta = Time.unscaledDeltaTime;
            else
                delta = Time.deltaTime;
            // Capping the step at 0.1 s means one long frame moves at most 0.1 s worth of
            // distance.
            if( delta > 0.1f )
                delta = 0.1f;

            now = _objectToMove.position;
            diff = Target[_currentTarget].position - now;

            movement = _moveSpeed*delta;
            // An axis counts as done once its remaining distance fits within one step. For
            // example, diff.x = 0.03 with a step of 0.05 sets x done, and x stays put until the
            // final snap.
            if( Mathf.Abs( diff.x ) > movement.x )
            {
                move.x = (diff.x < 0.0f) ? -movement.x : movement.x;
                finished = false;
            }
            if( Mathf.Abs( diff.y ) > movement.y )
            {
                move.y = (diff.y < 0.0f) ? -movement.y : movement.y;
                finished = false;
            }
            if( Mathf.Abs( diff.z ) > movement.z )
            {
                move.z = (diff.z < 0.0f) ? -movement.z : movement.z;
                finished = false;
            }

            if( !finished )
                _objectToMove.position = now + move;
            else
                _objectToMove.position = Target[_currentTarget].position;

            return finished;
        }

        private bool RotateToTarget()
        {
            float delta;
            bool finished = true;
            Vector3 rotation, diff, target, now, turn;

            // Euler angles are read back from the quaternion each frame. The differences are
            // wrapped by ShortestAngleDistance so the 0–360 range does not cause long turns.
            target = Target[_currentTarget].rotation.eulerAngles;
            now = _objectToMove.rotation.eulerAngles;
            diff = Vector3.zero;
            turn = Vector3.zero;
            if( UnscaledTime )
                delta = Time.unscaledDeltaTime;
            else
                delta = Time.deltaTime;
            if( delta > 0.1f )
                delta = 0.1f;

            diff.x = ShortestAngleDistance( now.x, target.x );
            diff.y = ShortestAngleDistance( now.y, target.y );
            diff.z = ShortestAngleDistance( now.z, target.z );

            rotation = _turnSpeed*delta;
            if( Mathf.Abs( diff.x ) > rotation.x )
            {
                turn.x = (diff.x < 0.0f) ? -rotation.x : rotation.x;
                finished = false;
            }
            if( Mathf.Abs( diff.y ) > rotation.y )
            {
                turn.y = (diff.y < 0.0f) ? -rotation.y : rotation.y;
                finished = false;
            }
            if( Mathf.Abs( diff.z ) > rotation.z )
            {
                turn.z = (diff.z < 0.0f) ? -rotation.z : rotation.z;
                finished = false;
            }

            if( !finished )
            {
                // The rotation is rebuilt from the stepped Euler angles. On the frame where every
                // axis is within one step, the exact target rotation is used instead.
                _objectToMove.rotation = Quaternion.Euler( now + turn );
            }
            else
            {
                _objectToMove.rotation = Target[_currentTarget].rotation;
            }

            return finished;
        }

        /// <summary>
        /// Wraps the difference into the range -180 to 180. With start 350 and target 10, the raw
        /// difference is -340, and adding 360 gives +20.
        /// </summary>
        private float ShortestAngleDistance( float start, float target )
        {
            float distance = 0.0f;

            distance = target - start;
            while( distance < -180.0f )
                distance += 360.0f;
            while( distance > 180.0f )
                distance -= 360.0f;

            return distance;
        }
    }
}
