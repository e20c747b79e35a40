// The host's part, which Unity does in the game: one small scene of every script, built in code and
// joined as the scripts' fields say, and its frames run.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scene
{
	public const string Intro = "Probe control online.";
	public static readonly string[] Messages = { "Ten seconds each.", "Conveyer running.", "Door open." };

	public static Camera View;
	public static FuelDisplay Hud;
	public static Transform Spawn, Exit;
	public static DoorButton Door;
	public static ConveyerButton Conveyer;
	public static ConveyerElement[] Elements;
	public static Battery Battery;
	public static GameObject EndText, Bar;
	public static Teleporter Teleporter;
	public static Renderer Water;
	public static Clip[] Clips;

	public static void Load ()
	{
		// Destroys what an earlier Load built, drops running coroutines, and sets the frame count
		// back to 0, which also resets the screen's time.
		Engine.Unload();
		AudioSource.played.Clear();
		// As entering play mode: the scripts' static numbers and flags start afresh.
		foreach (FieldInfo f in typeof( Probe ).Assembly.GetTypes().SelectMany( t => t.GetFields( BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic ) ).Where( f => f.FieldType.IsValueType ))
		{
			// SetValue with null puts a value-type field back to its default, such as 0 or false.
			// Static fields of reference type, such as lists, keep what they hold.
			f.SetValue( null, null );
		}
		// The game's own layer, a project setting.
		LayerMask.layers["Revived"] = 8;

		GameObject camera = Make( "camera", 0, 0 );
		camera.transform.localPosition = new Vector3( 0, 10, -10 );
		View = Add<Camera>( camera );
		Add<CameraFollower>( camera, "m_minDeadOrthoSize", 3f );
		Add<FogOfWarCamera>( camera );

		GameObject hud = Make( "hud", 0, 0 );
		Hud = Add<FuelDisplay>( hud,
			"m_fuelText", new[] { Add<TextMesh>( Make( "fuel text", 0, 0, hud ) ) },
			"m_fuelBar", Make( "fuel bar", 0, 0, hud ).transform,
			"m_probeText", new[] { Add<TextMesh>( Make( "probe text", 0, 0, hud ) ) },
			"m_mainText", new[] { Add<TextMesh>( Make( "main text", 0, 0, hud ) ) },
			"m_fader", Add<Renderer>( Make( "fader", 0, 0, hud ), "enabled", false ),
			"m_superFuelAnimation", Add<Animation>( Make( "super fuel", 0, 0, hud ) ),
			"m_beeps", Sounds( "beep1", "beep2" ) );

		// The prefab is kept under an inactive holder, so it never runs itself.
		GameObject holder = Make( "prefabs", 0, 0 );
		// Being inactive keeps the prefab and its children out of FindObjectsOfType, so no frame
		// updates them and AddComponent sends them no Awake. Only the copies made by Instantiate
		// are woken.
		holder.SetActive( false );
		GameObject probe = Make( "probe", 0, 0, holder );
		GameObject eye = Make( "eye", 0, 0, probe );
		GameObject thruster = Make( "thruster", 0, 0, probe );
		GameObject recharge = Make( "recharge trigger", 0, 0, probe );
		Add<ReviveTrigger>( recharge );
		// Copies keep this child inactive and Wake skips inactive children, so each copied probe
		// starts with the trigger dormant.
		recharge.SetActive( false );
		Add<Rigidbody>( probe, "constraints", RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation );
		Add<Collider>( probe );
		Add<AudioSource>( probe, "clip", Sound( "thrust" ) ).volume = 0;
		Add<Probe>( probe,
			"m_thrusterRoot", thruster.transform,
			"m_thruster", Add<ParticleSystem>( thruster ),
			"m_eyeAnimation", Add<Animation>( eye ),
			"m_eyeAliveAnimationClip", new AnimationClip { name = "blink" },
			"m_eyeDeathAnimationClip", new AnimationClip { name = "death eye" },
			"m_pupil", Make( "pupil", 0, 0, eye ).transform,
			"m_maxPupilDistance", 0.25f,
			"m_probeVelocityForMaxPupilDistance", 5f,
			"m_chirps", Sounds( "chirp1", "chirp2" ),
			"m_deathCries", Sounds( "cry" ),
			"m_impactNoises", Sounds( "impact" ),
			"m_rechargeTrigger", Add<Collider>( recharge, "size", new Vector3( 4, 4, 1 ), "isTrigger", true ),
			"m_superGlow", Add<Renderer>( Make( "super glow", 0, 0, probe ), "enabled", false ),
			"m_warningAudio", Add<AudioSource>( Make( "warning", 0, 0, probe ), "clip", Sound( "warning" ) ) );

		Spawn = Make( "spawn point", 0, 0 ).transform;
		Add<ProbeManager>( Make( "probe manager", 0, 0 ), "m_spawnLocation", Spawn, "m_probePrefab", probe, "m_messages", Messages, "m_introMessage", Intro );

		// Around the spawn point: the door button, then the wall, right; the conveyer button up; the
		// battery left; the teleporter down.
		Add<Collider>( Make( "wall", 8, 0 ), "size", new Vector3( 1, 6, 1 ) );
		GameObject door = Animated( "door", 3, null, "door open" );
		Add<AudioSource>( door, "clip", Sound( "door" ) );
		// Both buttons share this one material. The screen prints each button's material name,
		// which reads "unpressed" from Trigger until it changes.
		Material pressed = new Material { name = "pressed" };
		// Colliders default to size 1, so a probe collider of size 1 overlaps this button at x 3
		// once its x is past 2. The 1 by 6 wall at x 8 sends the probe back to its last position,
		// so its x never passes 7.
		Door = Add<DoorButton>( Trigger( "door button", 3, 0, "click" ), "m_door", door, "m_pressedMaterial", pressed, "m_messageToPrime", 2 );

		// Children are placed relative to the belt at (-4, 10), so the three elements sit at world
		// x -4, -3 and -2.
		GameObject belt = Make( "conveyer", -4, 10 );
		Elements = Enumerable.Range( 0, 3 ).Select( i => Add<ConveyerElement>( Animated( "element", i, belt, "belt" ), "m_offset", (float)i, "m_numberOfElements", 3 ) ).ToArray();
		// The 1 here and the door's 2 are the positions of "Conveyer running." and "Door open." in
		// Messages.
		Conveyer = Add<ConveyerButton>( Trigger( "conveyer button", 0, 3, "click" ),
			"m_conveyerElements", Elements,
			"m_engineAudio", new[] { Add<AudioSource>( Make( "engine", 0, 0, belt ), "clip", Sound( "engine" ) ) },
			"m_pressedMaterial", pressed,
			"m_startupSFX", Sound( "startup" ),
			"m_bgClips", new[] { Animated( "gears", 0, belt, "gears" ).GetComponent<Animation>() },
			"m_messageToPrime", 1 );

		GameObject battery = Trigger( "battery", -3, 0, "powerup" );
		EndText = Make( "end text", 0, -1 );
		Add<TextMesh>( EndText, "text", "THE END" );
		EndText.SetActive( false );
		Battery = Add<Battery>( battery,
			"m_gotItMessage", "Got it!",
			"m_letsGoMessage", "Let's go!",
			"m_powerupSFX", Sound( "powerup" ),
			"m_glow", Add<Renderer>( Make( "battery glow", 0, 0, battery ) ),
			"m_endText", EndText );

		Exit = Make( "exit", -6, -8 ).transform;
		Teleporter = Add<Teleporter>( Trigger( "teleporter", 0, -3, "teleport" ), "m_teleportTo", Exit );

		// A material starts with no texture offset, so the screen reads 0.00 until UVScroller sets
		// one.
		Water = Add<Renderer>( Make( "water", 0, -14 ), "material", new Material { name = "water" } );
		Add<UVScroller>( Water.gameObject, "m_speed", 0.5f );

		Bar = Make( "bar", 0, 0 );
		Add<ClipManager>( Make( "timeline", 0, 0 ), "m_bar", Bar );
		// Clips sit at x 2, 5 and 8, each with a sound named after its x, such as "note 5". The
		// screen lists the names of those flagged Played.
		Clips = new[] { 2, 5, 8 }.Select( x => Add<Clip>( Make( "clip", x, 40 ), "m_clip", Sound( "note " + x ) ) ).ToArray();
	}

	public static void Run ( float seconds, params KeyCode[] keys )
	{
		// The new set replaces the last one, so unlisted keys are released. A key listed in two
		// commands in a row stays held and is not pressed down again.
		Input.SetKeys( keys );
		// Seconds become whole frames of 1/30 s: 1.5 gives 45 frames, while 0.01 rounds to 0 and,
		// like a negative time, runs none.
		for (int i = 0; i < Math.Round( seconds / Time.deltaTime ); i++)
		{
			Engine.Frame();
		}
	}

	// Sets the fields, public or not, as the engine does when it loads a scene.
	public static T Add<T> ( GameObject go, params object[] fields ) where T : Component, new()
	{
		// On an object active in the hierarchy, AddComponent has already sent Awake at this point.
		// Awake therefore sees the fields' defaults, not the values set below.
		T c = go.AddComponent<T>();
		for (int i = 0; i < fields.Length; i += 2)
		{
			Set( c, (string)fields[i], fields[i + 1] );
		}
		return c;
	}

	public static void Set ( object o, string field, object value )
	{
		// A name that matches no field gives a null FieldInfo, and SetValue then throws
		// NullReferenceException. A value of the wrong type makes SetValue throw
		// ArgumentException.
		Field( o, field ).SetValue( o, value );
	}

	public static T Get<T> ( object o, string field )
	{
		return (T)Field( o, field ).GetValue( o );
	}

	static FieldInfo Field ( object o, string field )
	{
		// Searches the runtime type and the public and protected fields it inherits; private
		// fields declared on a base class are not found.
		return o.GetType().GetField( field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
	}

	static GameObject Make ( string name, float x, float y, GameObject parent = null )
	{
		GameObject go = new GameObject( name );
		go.transform.parent = parent ? parent.transform : null;
		go.transform.localPosition = new Vector3( x, y, 0 );
		return go;
	}

	static GameObject Trigger ( string name, float x, float y, string sound )
	{
		GameObject go = Make( name, x, y );
		Add<Collider>( go, "isTrigger", true );
		Add<Renderer>( go, "material", new Material { name = "unpressed" } );
		Add<AudioSource>( go, "clip", Sound( sound ) );
		return go;
	}

	static GameObject Animated ( string name, float x, GameObject parent, string clip )
	{
		GameObject go = Make( name, x, 0, parent );
		Add<Animation>( go, "clip", new AnimationClip { name = clip } );
		return go;
	}

	// Art is a blank placeholder: a named clip a tenth of a second long.
	static AudioClip Sound ( string name )
	{
		return new AudioClip { name = name, length = 0.1f };
	}

	static AudioClip[] Sounds ( params string[] names )
	{
		return names.Select( Sound ).ToArray();
	}
}
