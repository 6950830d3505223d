// Stand-in for the Unity engine's player loop: the scene's objects, the frame order and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class World
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> _destroyQueue = new List<(Object, float)>();
        static readonly HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();
        static float _fixedAccumulator;

        internal static void Clear()
        {
            foreach( GameObject go in Objects.ToArray() )
                go.MarkDestroyed();
            Objects.Clear(); Behaviours.Clear(); Coroutines.Clear(); _destroyQueue.Clear(); _touching.Clear();
            _fixedAccumulator = 0f;
        }

        internal static void Frame( float dt )
        {
            Input.BeginFrame();
            Time.BeginFrame( dt );

            foreach( MonoBehaviour b in Snapshot() )
                if( !b._started && b._awoken && !b._destroyed && b.isActiveAndEnabled )
                {
                    b._started = true;
                    b.Send( "Start" );
                }

            _fixedAccumulator += Time.deltaTime;
            while( _fixedAccumulator >= Time.fixedDeltaTime )
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Call( "FixedUpdate" );
                Time.inFixedStep = false;
            }

            Call( "Update" );
            RunCoroutines( false );
            Call( "LateUpdate" );
            AudioSource.Advance( Time.unscaledDeltaTime );
            // Trigger contacts are checked once a frame, after LateUpdate, in this stub; Unity
            // sends trigger messages from its fixed physics step, before Update.
            Physics.CheckTriggers( _touching );

            Host.Drawn.Clear();
            foreach( Camera cam in Camera.allCameras.ToArray() )
            {
                Camera.current = cam;
                Call( "OnRenderObject" );
            }
            Camera.current = null;

            RunCoroutines( true );

            // Queued destroys run at the end of the frame, after rendering; Unity finishes them
            // after the Update loop but before rendering.
            DestroyQueued();
            SceneManager.LoadPending();
        }

        static MonoBehaviour[] Snapshot() { return Behaviours.ToArray(); }

        static void Call( string message )
        {
            foreach( MonoBehaviour b in Snapshot() )
                if( b._started && !b._destroyed && b.isActiveAndEnabled )
                    b.Send( message );
        }

        static void RunCoroutines( bool endOfFrame )
        {
            foreach( Coroutine c in Coroutines.ToArray() )
                if( !c.Done && c.Ready( endOfFrame ) )
                    c.Step();
            Coroutines.RemoveAll( c => c.Done );
        }

        internal static void Destroy( Object obj, float delay )
        {
            if( (object)obj != null && !obj._destroyed )
                _destroyQueue.Add( (obj, Time.time + delay) );
        }

        static void DestroyQueued()
        {
            var due = _destroyQueue.Where( d => d.time <= Time.time ).ToList();
            _destroyQueue.RemoveAll( d => d.time <= Time.time );
            foreach( var d in due )
                DestroyNow( d.obj );
        }

        internal static void DestroyNow( Object obj )
        {
            if( (object)obj == null || obj._destroyed )
                return;
            if( obj is GameObject go )
            {
                go.transform._parent?.Children.Remove( go.transform );
                go.transform._parent = null;
                DestroyTree( go );
            }
            else if( obj is Component c )
            {
                // Destroying a Transform is silently ignored here; Unity logs an error instead.
                if( c is Transform )
                    return;
                c.DestroyComponent();
            }
            else
                obj._destroyed = true;
        }

        static void DestroyTree( GameObject go )
        {
            foreach( Component c in go.Components.ToArray() )
                if( !(c is Transform) )
                    c.DestroyComponent();
            foreach( Transform child in go.transform.Children.ToArray() )
                DestroyTree( child.gameObject );
            go.MarkDestroyed();
            Objects.Remove( go );
        }
    }

    public class YieldInstruction { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        readonly IEnumerator _routine;
        internal bool Done;
        object _wait;
        int _frame;

        internal Coroutine( MonoBehaviour owner, IEnumerator routine )
        {
            Owner = owner;
            _routine = routine;
        }

        internal bool Ready( bool endOfFrame )
        {
            if( _wait is WaitForEndOfFrame )
                return endOfFrame;
            if( endOfFrame || Time.frameCount <= _frame )
                return false;
            return !(_wait is CustomYieldInstruction y) || !y.keepWaiting;
        }

        internal void Step()
        {
            try
            {
                Done = !_routine.MoveNext();
            }
            catch( Exception e )
            {
                Debug.LogException( e );
                Done = true;
            }
            _wait = Done ? null : _routine.Current;
            _frame = Time.frameCount;
        }
    }
}
