// The start: builds the scene, then runs it on typed commands, one a line: SECONDS [KEY ...] holds
// those keys (KeyCode names) for that many seconds of frames, then prints the screen.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main ()
	{
		// Sets the number format for the whole run, so "1.5" parses as one and a half seconds and
		// the screen prints decimals with a dot on any machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scene.Load();
		Console.WriteLine( Screen() );
		for (string line; (line = Console.ReadLine()) != null; )
		{
			// RemoveEmptyEntries lets runs of spaces count as one, and turns a blank line into an
			// empty array that the check below rejects.
			string[] words = line.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
			// Each word after the first becomes a key, with case ignored. A word that is no key
			// name becomes None, and so does a number such as "999" that TryParse accepts but
			// KeyCode does not define. The word None itself also gives None, and any None rejects
			// the line.
			KeyCode[] keys = words.Skip( 1 ).Select( w => Enum.TryParse( w, true, out KeyCode k ) && Enum.IsDefined( k ) ? k : KeyCode.None ).ToArray();
			if (words.Length == 0 || !float.TryParse( words[0], out float seconds ) || keys.Contains( KeyCode.None ))
			{
				Console.WriteLine( $"not a command: {line} (SECONDS [KEY ...], as 1.5 RightArrow)" );
				continue;
			}
			Scene.Run( seconds, keys );
			Console.WriteLine( Screen() );
		}
	}

	// What the screen shows, and the sounds heard since the last time.
	static string Screen ()
	{
		// The HUD's text fields are arrays of TextMesh, and only the first of each is shown.
		Func<string, string> text = field => Scene.Get<TextMesh[]>( Scene.Hud, field )[0].text;
		Func<bool, string, string> say = ( b, s ) => b ? s : "";
		Camera view = Scene.View;
		// There is one Animation per conveyer element, and only the first one's isPlaying decides
		// whether the belt shows as moving.
		Animation[] belt = Scene.Elements.Select( e => e.GetComponent<Animation>() ).ToArray();
		string screen = $"time {Time.time:0.00}\nHUD: fuel \"{text( "m_fuelText" )}\", bar {Scene.Get<Transform>( Scene.Hud, "m_fuelBar" ).localScale.y:0.00}, probe \"{text( "m_probeText" )}\", "
			+ $"main \"{text( "m_mainText" )}\"{say( Scene.Get<Renderer>( Scene.Hud, "m_fader" ).enabled, " over the fader" )}\n"
			+ $"camera {view.transform.position} size {view.orthographicSize:0.00}{say( CameraFollower.ShowingMap, " showing the map" )}, clear {view.clearFlags}\n";
		foreach (Probe p in UnityEngine.Object.FindObjectsOfType<Probe>())
		{
			screen += $"probe {p.transform.position} velocity {p.GetComponent<Rigidbody>().velocity} fuel {p.Fuel:0.00}, thrust sound {p.GetComponent<AudioSource>().volume:0.00}, "
				+ $"warning {Scene.Get<AudioSource>( p, "m_warningAudio" ).volume:0.00}{say( Scene.Get<ParticleSystem>( p, "m_thruster" ).isPlaying, ", thruster on" )}"
				+ $"{say( p.Dying, " dying" )}{say( p.Dead, " dead" )}{say( p.Revived, " revived" )}{say( p.SUPER, " SUPER" )}{say( p.Paused, " paused" )}\n";
		}
		screen += $"door button {Scene.Door.GetComponent<Renderer>().material.name}{say( Scene.Get<GameObject>( Scene.Door, "m_door" ).GetComponent<Animation>().isPlaying, ", door opening" )}; "
			+ $"conveyer button {Scene.Conveyer.GetComponent<Renderer>().material.name}, elements at {string.Join( " ", belt.Select( a => a["belt"].normalizedTime.ToString( "0.00" ) ) )}"
			+ $"{say( belt[0].isPlaying, " moving" )}, engine pitch {Scene.Get<AudioSource[]>( Scene.Conveyer, "m_engineAudio" )[0].pitch:0.00}\n"
			+ $"{say( !Scene.Battery.GetComponent<Renderer>().enabled, "battery taken, " )}{say( Scene.EndText.activeSelf, "end text shown, " )}"
			+ $"{say( Scene.Teleporter.GetComponent<AudioSource>().isPlaying, "teleporter used, " )}water offset {Scene.Water.material.GetTextureOffset( "_MainTex" ).y:0.00}\n"
			+ $"timeline bar at {Scene.Bar.transform.position.x:0.00}, played: {string.Join( ", ", Scene.Clips.Where( c => c.Played ).Select( c => Scene.Get<AudioClip>( c, "m_clip" ).name ) )}\n"
			+ "sounds: " + string.Join( ", ", AudioSource.played.Where( s => s.volume > 0 ).GroupBy( s => s.clip + say( s.volume < 1, $" {s.volume:0.00}" ) ).Select( g => g.Key + say( g.Count() > 1, " x" + g.Count() ) ) );
		// Clearing the log makes the next screen list only the sounds played after this one. The
		// list above drops plays at volume 0 and groups equal clip and volume, so two full-volume
		// plays of "beep1" read "beep1 x2".
		AudioSource.played.Clear();
		return screen;
	}
}
