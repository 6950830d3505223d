// The start of the core part: puts each component on a GameObject, runs frames through the engine
// stand-in and prints what each one does.
using System;
using System.Reflection;
using Ixrito.Core;
using Ixrito.Core.Display;
using Ixrito.Core.Random;
using Ixrito.Core.Timers;
using Ixrito.Layer;
using Ixrito.Persistence;
using Ixrito.ResourceManagement;
using Ixrito.Tools.Debug;
using Ixrito.Tools.Motion;
using Ixrito.Tools.Phaser;
using UnityEngine;

/// <summary>
/// Loads the "Shapes/Shape" resources, which Main registers below as Shape001 to Shape003.
/// </summary>
class ShapeStore : ObjectStore<MeshRenderer>
{
    protected override string ResourcePath { get { return "Shapes/Shape"; } }
}

/// <summary>
/// Counts SlaveUpdate calls, to show which slaves UpdateMaster drives each frame.
/// </summary>
class Counter : IUpdateSlave
{
    public int Updates;
    public void SlaveUpdate() { Updates++; }
    public void SlaveFixedUpdate() { }
}

static class Program
{
    // Fills a serialized field, as the scene data does in the engine.
    static void Set( object target, string field, object value )
    {
        // Finds an instance field by name, public or private. A wrong name leaves info null, and
        // SetValue then throws NullReferenceException.
        FieldInfo info = target.GetType().GetField( field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
        // An int given for an enum field is converted with Enum.ToObject; for example, Set(scaler,
        // "_mode", 2).
        info.SetValue( target, info.FieldType.IsEnum ? Enum.ToObject( info.FieldType, value ) : value );
    }

    static T Make<T>( string name ) where T : Component
    {
        return new GameObject( name ).AddComponent<T>();
    }

    static void Main()
    {
        // Host is reset before any component is made, and its log is sent to the console.
        Host.Reset();
        Host.Log = line => Console.WriteLine( "  log: " + line );

        Console.WriteLine( "ResolutionSetter" );
        // The screen size is set before ResolutionSetter is added. The following frame lets the
        // component act before Screen is printed.
        Host.SetScreen( 1920, 1080 );
        Make<ResolutionSetter>( "resolution" );
        Host.Frame();
        Console.WriteLine( "  1920x1080 capped to " + Screen.width + "x" + Screen.height );

        Console.WriteLine( "FloatRange" );
        Console.WriteLine( "  5..2 draws " + new FloatRange { Min = 5, Max = 2 }.GetRandomValue() + ", 3..3 draws " + new FloatRange { Min = 3, Max = 3 }.GetRandomValue() );

        Console.WriteLine( "SoundManager and SoundToggle" );
        SoundManager sound = Make<SoundManager>( "sound" );
        // Clip 0 is "pop" and clip 1 is "float", matching the indexes passed to PlaySound below.
        Set( sound, "_clips", new[] { AudioClip.Create( "pop", 22050, 1, 44100, false ), AudioClip.Create( "float", 44100, 1, 44100, false ) } );
        SoundToggle toggle = Make<SoundToggle>( "toggle" );
        MeshRenderer on = Make<MeshRenderer>( "on" ), off = Make<MeshRenderer>( "off" );
        Set( toggle, "_on", new Renderer[] { on } );
        Set( toggle, "_off", new Renderer[] { off } );
        Host.Frame();
        SoundManager.PlaySound( 1, false );
        SoundManager.PlaySound( 1, true );
        SoundManager.PlaySound( 0, false );
        SoundManager.StopSound( 1 );
        Console.WriteLine( "  played float, float again (skipped while it plays) and pop, then stopped float:" );
        foreach( AudioSource source in sound.GetComponents<AudioSource>() )
            Console.WriteLine( "  source plays " + (source.clip != null ? source.clip.name : "nothing") + ", playing " + source.isPlaying );
        // Each Toggle is followed by a frame before its effect is read. The second Toggle runs
        // after the print.
        toggle.Toggle();
        Host.Frame();
        Console.WriteLine( "  after Toggle: sound " + SoundManager.IsSoundOn + ", listener volume " + AudioListener.volume + ", on icon " + on.enabled + ", off icon " + off.enabled );
        toggle.Toggle();
        Host.Frame();

        Console.WriteLine( "CooldownTimer" );
        CooldownTimer timer = Make<CooldownTimer>( "timer" );
        timer.OnReady += () => Console.WriteLine( "  ready at " + Time.timeSinceLevelLoad.ToString( "0.00" ) );
        timer.OnStart += () => Console.WriteLine( "  active at " + Time.timeSinceLevelLoad.ToString( "0.00" ) );
        timer.OnStop += () => Console.WriteLine( "  cooling down at " + Time.timeSinceLevelLoad.ToString( "0.00" ) );
        // One frame runs after Init and before Go. Each event handler prints the level time at
        // which it fires.
        timer.Init( 0.5f, 1f );
        Host.Frame();
        timer.Go();
        Host.Run( 2f );

        Console.WriteLine( "UpdateMaster" );
        UpdateMaster master = Make<UpdateMaster>( "master" );
        Counter first = new Counter(), second = new Counter();
        // The first slave is added and deleted before any frame. The second Add's return value is
        // printed beside the freed slot.
        int slot = master.Add( first );
        master.Delete( slot );
        Console.WriteLine( "  slot " + slot + " freed and reused: " + master.Add( second ) );
        Host.Run( 0.1f );
        // Comparing the two counts shows whether a deleted slave is still updated.
        Console.WriteLine( "  updates: removed slave " + first.Updates + ", new slave " + second.Updates );

        Console.WriteLine( "SetSortingLayer" );
        GameObject sorted = new GameObject( "sorted" );
        // The object stays inactive while both components are added and SetSortingLayer is
        // configured. It is then activated and given a frame.
        sorted.SetActive( false );
        MeshRenderer mesh = sorted.AddComponent<MeshRenderer>();
        SetSortingLayer sorting = sorted.AddComponent<SetSortingLayer>();
        sorting.SortingLayerName = "UI";
        sorting.SortingOrder = 3;
        sorted.SetActive( true );
        Host.Frame();
        Console.WriteLine( "  layer " + mesh.sortingLayerName + ", order " + mesh.sortingOrder );

        Console.WriteLine( "ItemBank" );
        ItemBank bank = new ItemBank();
        Console.WriteLine( "  Plane002 locked: " + bank.IsItemLocked( "Plane002" ) );
        bank.UnLock( "Plane002" );
        ItemBank copy = new ItemBank();
        // The copy is filled from the bank after the unlock, then compared with IsEqual.
        copy.Replace( bank );
        Console.WriteLine( "  after UnLock: " + bank.IsItemLocked( "Plane002" ) + ", copy equal: " + copy.IsEqual( bank ) );

        Console.WriteLine( "ObjectStore and StoreManager" );
        for( int i = 1; i <= 3; ++i )
        {
            // Each prefab is inactive and registered under ShapeStore's path plus a three-digit
            // number.
            GameObject prefab = Make<MeshRenderer>( "Shape00" + i ).gameObject;
            prefab.SetActive( false );
            Host.RegisterResource( "Shapes/Shape00" + i, prefab );
        }
        StoreManager stores = Make<StoreManager>( "stores" );
        ShapeStore shapes = Make<ShapeStore>( "shapes" );
        // ShapeStore is a child of StoreManager before Go. Frames are then counted until
        // StoreManager reports ready.
        shapes.transform.parent = stores.transform;
        stores.Go();
        int frames = 0;
        while( !stores.IsReady() )
        {
            Host.Frame();
            frames++;
        }
        Console.WriteLine( "  loaded " + shapes.ObjectList.Count + " shapes in " + frames + " frames" );

        Console.WriteLine( "FPS" );
        FPS fps = Make<FPS>( "fps" );
        TextMesh text = Make<TextMesh>( "fps text" );
        Set( fps, "_debugText", text );
        // 101 frames of 0.03125 s, which is 1/32 s, make 3.15625 s in all.
        for( int i = 0; i < 101; ++i )
            Host.Frame( 0.03125f );
        Console.WriteLine( "  text: " + text.text );

        Console.WriteLine( "Mover" );
        Mover mover = Make<Mover>( "mover" );
        // The mover moves its own transform toward a target at (4, 2, 0) turned 90 degrees about
        // z, with a traversal time of 1.
        Set( mover, "_objectToMove", mover.transform );
        Transform target = new GameObject( "target" ).transform;
        target.position = new Vector3( 4, 2, 0 );
        target.rotation = Quaternion.Euler( 0, 0, 90 );
        mover.Target = new[] { target };
        mover.TraversalTime = new[] { 1f };
        mover.OnArrived += () => Console.WriteLine( "  arrived at " + mover.transform.position + " turned " + mover.transform.eulerAngles + " after " + Time.timeSinceLevelLoad.ToString( "0.00" ) );
        // One frame runs first, so the printed leaving time is the one at which SetTarget and
        // GoToTarget are called.
        Host.Frame();
        Console.WriteLine( "  leaving at " + Time.timeSinceLevelLoad.ToString( "0.00" ) );
        mover.SetTarget( 0 );
        mover.GoToTarget();
        // Runs 1.5, longer than the traversal time of 1, so OnArrived can report the arrival.
        Host.Run( 1.5f );

        Console.WriteLine( "Rotator" );
        Rotator rotator = Make<Rotator>( "rotator" );
        // The speed has only a z component, so only the z angle changes.
        rotator.Speed = new Vector3( 0, 0, 45 );
        rotator.Go();
        Host.Run( 1f );
        Console.WriteLine( "  turned to " + rotator.transform.localEulerAngles );
        rotator.Stop();
        // After Stop and ResetAngle, a short run shows whether the angle stays put.
        rotator.ResetAngle();
        Host.Run( 0.1f );
        Console.WriteLine( "  stopped and reset to " + rotator.transform.localEulerAngles );

        Console.WriteLine( "Phaser and TransformPhaser" );
        GameObject phased = new GameObject( "phased" );
        Phaser phaser = phased.AddComponent<Phaser>();
        // Three channels: the first two have amplitude 1 and frequency π, and the third has only
        // an offset of 1.
        Set( phaser, "_channels", new[] { new Channel { Amplitude = 1, Frequency = Mathf.PI }, new Channel { Amplitude = 1, Frequency = Mathf.PI }, new Channel { Offset = 1 } } );
        TransformPhaser scaler = phased.AddComponent<TransformPhaser>();
        Set( scaler, "_phaser", phaser );
        Set( scaler, "_mode", 2 );
        phaser.Go();
        // Prints the scale after each of four runs of 0.25.
        for( int i = 0; i < 4; ++i )
        {
            Host.Run( 0.25f );
            Console.WriteLine( "  scale " + phased.transform.localScale );
        }
    }
}
