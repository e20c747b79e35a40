/*
 * Drives the game scripts through a simulated scene and checks what they do. Every test loads the
 * scene first, either directly or through Brief, and then advances it with Scene.Run while holding
 * keys. It then checks the results through HUD text, private fields read by name with Scene.Get or
 * reflection, and the shared log of played sounds in AudioSource.played. Until, Brief, Text, Count
 * and Primed wrap these steps, so each test reads as a sequence of key presses and checks.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The scripts keep static state.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

// One test a job of ../shared/jobs.md, in the start's scene, then the rules the jobs rest on.
public class JobTests
{
	/// <summary>
	/// One frame's time step, read once when the class is first used. Tests pass it to Scene.Run to
	/// advance exactly one frame.
	/// </summary>
	static readonly float Frame = Time.deltaTime;

	// Runs frames with the keys held until done, for a minute at most.
	static void Until ( System.Func<bool> done, params KeyCode[] keys )
	{
		// 1800 frames make the minute of the comment when a frame is 1/30 s. The loop stops as
		// soon as done() turns true.
		for (int i = 0; i < 1800 && !done(); i++)
		{
			Scene.Run( Frame, keys );
		}
		// Checks again after the last frame, so the test fails if done never became true.
		Assert.True( done() );
	}

	// Holds a key through the briefing, until the first probe has started.
	static Probe Brief ()
	{
		Scene.Load();
		// Relies on the probe's implicit conversion to bool, which stays false while there is no
		// current probe.
		Until( () => Probe.CurrentProbe, KeyCode.Space );
		// Adds one frame with no key held, so the Space from the briefing is released before the
		// test presses its own keys.
		Scene.Run( Frame );
		return Probe.CurrentProbe;
	}

	static string Text ( string field = "m_mainText" )
	{
		// Reads the first mesh of the named TextMesh array field on the HUD. With no argument it
		// reads the main message.
		return Scene.Get<TextMesh[]>( Scene.Hud, field )[0].text;
	}

	static int Count ( string clip )
	{
		// Matches by prefix, so variants such as numbered chirps all count toward one name.
		return AudioSource.played.Count( s => s.clip.StartsWith( clip ) );
	}

	static object Primed ( string field )
	{
		// Reads a private static field of ProbeManager. The result comes back boxed, so callers
		// compare it against a boxed int or bool.
		return typeof( ProbeManager ).GetField( field, BindingFlags.Static | BindingFlags.NonPublic ).GetValue( null );
	}

	[Fact]
	public void BriefingTypesEachMessageUntilAKeyThenSpawnsTheFirstProbe ()
	{
		Scene.Load();
		Renderer fader = Scene.Get<Renderer>( Scene.Hud, "m_fader" );
		// Space held makes the message type on. The loop stops once two characters show.
		Until( () => Text() == "Pr", KeyCode.Space );
		AudioSource.played.Clear();
		Scene.Run( Frame, KeyCode.Space );
		// One held frame adds exactly one character and one beep.
		Assert.Equal( "Pro", Text() );
		Assert.Equal( 1, Count( "beep" ) );
		Assert.True( fader.enabled );
		// After a second the whole intro is shown, and the next Space clears it.
		Scene.Run( 1 );
		Assert.Equal( Scene.Intro, Text() );
		Scene.Run( Frame, KeyCode.Space );
		Assert.Equal( "", Text() );
		Assert.False( fader.enabled );
		Until( () => Probe.CurrentProbe, KeyCode.Space );
		Assert.Equal( Scene.Spawn.position, Probe.CurrentProbe.transform.position );
		// The camera sits 10 units behind the spawn point along z.
		Assert.Equal( Scene.Spawn.position - Vector3.forward * 10, Scene.View.transform.position );
	}

	[Fact]
	public void KeysPushTheProbeWithThrustThatBurnsFuel ()
	{
		Probe p = Brief();
		ParticleSystem thruster = Scene.Get<ParticleSystem>( p, "m_thruster" );
		Scene.Run( 0.5f, KeyCode.D );
		// Half a second of D burns half a unit from the full 10, leaving 9.5.
		Assert.Equal( 9.5f, p.Fuel, 3 );
		Assert.InRange( p.GetComponent<Rigidbody>().velocity.x, 4, 5 );
		Assert.True( thruster.isPlaying );
		// The thruster points against the push, which goes along +x.
		Assert.Equal( new Vector3( -1, 0, 0 ), Scene.Get<Transform>( p, "m_thrusterRoot" ).forward );
		Assert.Equal( 1, p.GetComponent<AudioSource>().volume );
		Assert.True( Scene.Get<Transform>( p, "m_pupil" ).localPosition.x > 0 );
		Assert.True( Scene.Get<Animation>( p, "m_eyeAnimation" ).isPlaying );
		Assert.True( Count( "chirp" ) >= 3 );
		// Two tenths of a second with no keys stops both the thruster and its sound.
		Scene.Run( 0.2f );
		Assert.False( thruster.isPlaying );
		Assert.Equal( 0, p.GetComponent<AudioSource>().volume );
		// No thrust while the map shows, or while paused.
		Scene.Run( Frame, KeyCode.M );
		Scene.Run( 1, KeyCode.M, KeyCode.D );
		Scene.Run( 1 );
		p.Paused = true;
		Scene.Run( 1, KeyCode.D );
		// Fuel is still 9.5, which shows that neither the map nor the pause burned any.
		Assert.Equal( 9.5f, p.Fuel, 3 );
	}

	[Fact]
	public void HudShowsFuelAndProbeNumberAndNothingWithoutAProbe ()
	{
		Scene.Load();
		Scene.Run( 0.1f );
		// Concatenating the two texts checks that both are empty in one assert.
		Assert.Equal( "", Text( "m_fuelText" ) + Text( "m_probeText" ) );
		Assert.Equal( 0, Scene.Get<Transform>( Scene.Hud, "m_fuelBar" ).localScale.y );
		Probe p = Brief();
		Scene.Run( 0.5f, KeyCode.S );
		// One more frame so the HUD shows the fuel after the burn: 9.5 of 10 gives "9.50 seconds"
		// and a bar scale of 0.95.
		Scene.Run( Frame );
		Assert.Equal( "9.50 seconds", Text( "m_fuelText" ) );
		Assert.Equal( 0.95f, Scene.Get<Transform>( Scene.Hud, "m_fuelBar" ).localScale.y, 3 );
		Assert.Equal( "Probe # 1", Text( "m_probeText" ) );
		p.SUPER = true;
		Scene.Run( Frame );
		Assert.Equal( "INFINITE seconds", Text( "m_fuelText" ) );
		Assert.True( Scene.Get<Animation>( Scene.Hud, "m_superFuelAnimation" ).isPlaying );
	}

	[Fact]
	public void AtZeroFuelTheProbeDiesAndAfterThePrimedMessageTheNextIsSent ()
	{
		Probe first = Brief();
		Scene.Run( 9, KeyCode.D );
		// After 9 s of burning about 1 s of fuel remains, and the warning plays at half volume.
		Assert.Equal( 0.5f, Scene.Get<AudioSource>( first, "m_warningAudio" ).volume );
		Until( () => first.Dying, KeyCode.D );
		Scene.Run( 0.9f, KeyCode.D );
		Assert.False( Scene.Get<ParticleSystem>( first, "m_thruster" ).isPlaying );
		Assert.Equal( 0, Count( "cry" ) );
		Scene.Run( 0.2f );
		// The cry comes between 0.9 s and 1.1 s after dying began.
		Assert.Equal( 1, Count( "cry" ) );
		Assert.Equal( "death eye", Scene.Get<Animation>( first, "m_eyeAnimation" ).clip.name );
		// Z rotation is no longer frozen, so the dead probe can spin.
		Assert.Equal( RigidbodyConstraints.None, first.GetComponent<Rigidbody>().constraints & RigidbodyConstraints.FreezeRotationZ );
		Until( () => first.Dead );
		float size = Scene.View.orthographicSize;
		// M opens no map over a dead probe, and the camera eases to the dead size; then the map is forced.
		Scene.Run( Frame, KeyCode.M );
		Assert.False( CameraFollower.ShowingMap );
		// The size shrinks toward the dead size of 3 but has not reached it yet.
		Assert.InRange( Scene.View.orthographicSize, 3, size - 1e-4f );
		Scene.Run( 0.1f );
		Assert.True( CameraFollower.ShowingMap );
		Until( () => Text() == Scene.Messages[2] );
		// Without a key no new probe is sent, even a second after the message.
		Scene.Run( 1 );
		Assert.Same( first, Probe.CurrentProbe );
		Until( () => Probe.CurrentProbe != first, KeyCode.Space );
		Assert.Equal( "", Text() );
		Assert.Equal( 2, ProbeManager.ProbeCount );
	}

	[Fact]
	public void CameraFollowsTheProbeAtMostAUnitAFrameAndWidensWithSpeed ()
	{
		Probe p = Brief();
		Until( () => Count( "teleport" ) > 0, KeyCode.S );
		Vector3 before = Scene.View.transform.position;
		Scene.Run( Frame );
		// The jump to the exit is spread out, and the first frame moves the camera exactly 1 unit.
		Assert.Equal( 1, (Scene.View.transform.position - before).magnitude, 3 );
		Scene.Run( 2, KeyCode.W );
		Assert.Equal( p.transform.position - Vector3.forward * 10, Scene.View.transform.position );
		// After 2 s of W the camera has caught up, and its size is between 6 and 10.
		Assert.InRange( Scene.View.orthographicSize, 6, 10 );
	}

	[Fact]
	public void HoldingMShowsTheMapUntilReleased ()
	{
		Probe p = Brief();
		Scene.Run( 1, KeyCode.W, KeyCode.D );
		// Two seconds of held M, with the probe left moving from the run before.
		Scene.Run( 1, KeyCode.M );
		Scene.Run( 1, KeyCode.M );
		Assert.True( CameraFollower.ShowingMap );
		// The map view centres within a unit of the origin, 10 units back along z.
		Assert.InRange( (Scene.View.transform.position + Vector3.forward * 10).magnitude, 0, 1 );
		Assert.InRange( Scene.View.orthographicSize, 120, 128 );
		Scene.Run( 1 );
		Assert.False( CameraFollower.ShowingMap );
		Assert.Equal( p.transform.position - Vector3.forward * 10, Scene.View.transform.position );
	}

	[Fact]
	public void FogOfWarClearsToBlackForThreeFrames ()
	{
		Scene.Load();
		Scene.Run( 3 * Frame );
		Assert.Equal( 30, Application.targetFrameRate );
		Assert.Equal( CameraClearFlags.SolidColor, Scene.View.clearFlags );
		Assert.Equal( Color.black, Scene.View.backgroundColor );
		// The fourth frame switches clearing off.
		Scene.Run( Frame );
		Assert.Equal( CameraClearFlags.Nothing, Scene.View.clearFlags );
	}

	[Fact]
	public void DoorButtonOpensTheDoorOnce ()
	{
		Brief();
		// 0.8 s of D reaches the door button.
		Scene.Run( 0.8f, KeyCode.D );
		Assert.Equal( "pressed", Scene.Door.GetComponent<Renderer>().material.name );
		Assert.True( Scene.Get<GameObject>( Scene.Door, "m_door" ).GetComponent<Animation>().isPlaying );
		Assert.Equal( 2, Primed( "s_primedMessage" ) );
		// Driving back over the button with A adds no second click or door sound.
		Scene.Run( 2, KeyCode.A );
		Assert.Equal( 1, Count( "click" ) );
		Assert.Equal( 1, Count( "door" ) );
	}

	[Fact]
	public void DoorButtonWithMinusOnePrimesNothing ()
	{
		Brief();
		// Set before the press, so the door still opens but nothing gets primed.
		Scene.Set( Scene.Door, "m_messageToPrime", -1 );
		Scene.Run( 0.8f, KeyCode.D );
		Assert.Equal( 1, Count( "door" ) );
		Assert.Equal( false, Primed( "s_messagePrimed" ) );
	}

	[Fact]
	public void ConveyerButtonStartsTheConveyer ()
	{
		Brief();
		Animation[] elements = Scene.Elements.Select( e => e.GetComponent<Animation>() ).ToArray();
		AudioSource engine = Scene.Get<AudioSource[]>( Scene.Conveyer, "m_engineAudio" )[0];
		// The belt elements start a third of the clip apart, and none moves yet.
		Assert.Equal( new[] { 0, 1 / 3f, 2 / 3f }, elements.Select( a => a["belt"].normalizedTime ) );
		Assert.DoesNotContain( elements, a => a.isPlaying );
		Until( () => Count( "click" ) > 0, KeyCode.W );
		Assert.Equal( "pressed", Scene.Conveyer.GetComponent<Renderer>().material.name );
		Assert.Equal( 0.5f, Scene.Conveyer.GetComponent<AudioSource>().pitch );
		Assert.Equal( 1, Primed( "s_primedMessage" ) );
		Scene.Run( 0.6f );
		Assert.Equal( 1, Count( "startup" ) );
		// 0.6 s after the press the startup sound has played, but the engine loop has not begun.
		Assert.False( engine.isPlaying );
		Scene.Run( 1 );
		Assert.True( Scene.Get<Animation[]>( Scene.Conveyer, "m_bgClips" )[0].isPlaying );
		Assert.All( elements, a => Assert.True( a.isPlaying ) );
		Assert.InRange( engine.pitch, 0.01f, 0.5f );
		Scene.Run( 1 );
		// The engine pitch rises from at most 0.5 to at least 0.9 over the next second.
		Assert.InRange( engine.pitch, 0.9f, 1 );
	}

	[Fact]
	public void BatteryMakesTheProbeSuperThenTalksAndEnds ()
	{
		Probe p = Brief();
		Until( () => Count( "powerup" ) > 0, KeyCode.A );
		Assert.True( p.SUPER );
		Assert.False( Scene.Battery.GetComponent<Renderer>().enabled );
		Assert.False( Scene.Get<Renderer>( Scene.Battery, "m_glow" ).enabled );
		Scene.Run( 1, KeyCode.D );
		// A second of D leaves fuel at 10 within 0.1, so the super probe burns none.
		Assert.Equal( 10, p.Fuel, 1 );
		Assert.True( Scene.Get<Renderer>( p, "m_superGlow" ).enabled );
		Assert.True( Scene.Get<Collider>( p, "m_rechargeTrigger" ).gameObject.activeSelf );
		Until( () => p.Paused );
		// A key pressed while it types, and held on, does not dismiss it.
		Scene.Run( 1, KeyCode.Space );
		Assert.Equal( "Got it!", Text() );
		Scene.Run( Frame );
		Scene.Run( Frame, KeyCode.Space );
		Assert.Equal( "", Text() );
		Assert.False( p.Paused );
		// For 24 s no message pauses the probe, and then "Let's go!" arrives.
		Scene.Run( 24 );
		Assert.False( p.Paused );
		Until( () => Text() == "Let's go!" );
		Assert.True( p.Paused );
		Assert.False( Scene.EndText.activeSelf );
		Scene.Run( Frame, KeyCode.Space );
		Assert.True( Scene.EndText.activeSelf );
	}

	[Fact]
	public void BatteryIgnoresADyingProbe ()
	{
		Probe p = Brief();
		// Burns fuel about the spawn point, then runs dry drifting into the battery.
		for (int i = 0; i < 8; i++)
		{
			Scene.Run( 0.3f, KeyCode.W );
			Scene.Run( 0.6f, KeyCode.S );
			Scene.Run( 0.3f, KeyCode.W );
		}
		Until( () => p.Dying, KeyCode.A );
		// The dying probe drifts past x = -3, and the battery stays visible and unused.
		Until( () => p.transform.position.x < -3 );
		Assert.True( Scene.Battery.GetComponent<Renderer>().enabled );
		Assert.False( p.SUPER );
	}

	[Fact]
	public void SuperProbeRevivesTheDeadOneWhichThenFollows ()
	{
		Probe first = Brief();
		Until( () => first.Dead, KeyCode.D );
		Until( () => Probe.CurrentProbe != first, KeyCode.Space );
		Until( () => Count( "powerup" ) > 0, KeyCode.A );
		// Clears the log so the chirps counted come from the revival.
		AudioSource.played.Clear();
		Until( () => first.Revived, KeyCode.D );
		Scene.Run( 0.3f, KeyCode.D );
		Assert.False( first.Dead );
		Assert.True( Count( "chirp" ) >= 3 );
		Assert.Equal( LayerMask.NameToLayer( "Revived" ), first.gameObject.layer );
		// Revival restores the frozen z position and rotation that death cleared.
		Assert.Equal( RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation, first.GetComponent<Rigidbody>().constraints );
		Assert.Equal( "blink", Scene.Get<Animation>( first, "m_eyeAnimation" ).clip.name );
		Scene.Run( 1, KeyCode.A );
		Assert.Equal( 10, first.Fuel, 1 );
		// Holding A moves the revived probe left without burning its fuel.
		Assert.True( first.GetComponent<Rigidbody>().velocity.x < 0 );
	}

	[Fact]
	public void TeleporterMovesTheProbeToTheExitAtRest ()
	{
		Probe p = Brief();
		Until( () => Count( "teleport" ) > 0, KeyCode.S );
		Assert.Equal( Scene.Exit.position, p.transform.position );
		Assert.Equal( Vector3.zero, p.GetComponent<Rigidbody>().velocity );
	}

	[Fact]
	public void ImpactsSoundBySpeed ()
	{
		Brief();
		AudioSource.played.Clear();
		Until( () => Count( "impact" ) > 0, KeyCode.D );
		// Exactly one impact is logged, with its float at 1.
		Assert.Equal( ("impact", 1f), AudioSource.played.Single( s => s.clip == "impact" ) );
		// From the impact on, exactly one chirp follows.
		Assert.Single( AudioSource.played.SkipWhile( s => s.clip != "impact" ), s => s.clip.StartsWith( "chirp" ) );
	}

	[Fact]
	public void UVScrollerOffsetsByTime ()
	{
		Scene.Load();
		Scene.Run( 2 );
		// The texture offset moves along y at half a unit per second.
		Assert.Equal( new Vector2( 0, Time.time * 0.5f ), Scene.Water.material.GetTextureOffset( "_MainTex" ) );
	}

	[Fact]
	public void TimelinePlaysEachClipOnceALoopUntilDestroyed ()
	{
		System.Func<string[]> notes = () => AudioSource.played.Where( s => s.clip.StartsWith( "note" ) ).Select( s => s.clip ).ToArray();
		Scene.Load();
		Scene.Run( 1.4f );
		// The bar moves one unit along x per second.
		Assert.Equal( Time.time, Scene.Bar.transform.position.x, 3 );
		Assert.Empty( notes() );
		Scene.Run( 0.2f );
		Assert.Equal( new[] { "note 2" }, notes() );
		// By 10.1 s notes 5 and 8 have played as well, and afterward no clip shows as Played.
		Scene.Run( 8.5f );
		Assert.Equal( new[] { "note 2", "note 5", "note 8" }, notes() );
		Assert.DoesNotContain( Scene.Clips, c => c.Played );
		// Destroying the first clip removes note 2 from the next loop.
		UnityEngine.Object.Destroy( Scene.Clips[0].gameObject );
		AudioSource.played.Clear();
		Scene.Run( 10 );
		Assert.Equal( new[] { "note 5", "note 8" }, notes() );
	}
}
