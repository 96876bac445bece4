// The start: does Unity's part and no more. It loads the first scene, MainScene, with its MainSceneHandler,
// runs frames, and carries out the typed commands of a player.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class GameHost
{
	readonly TextWriter output;
	float mouseX, mouseY;

	public GameHost(TextWriter output)
	{
		this.output = output;
	}

	public void Boot()
	{
		StandIn.ComponentAdded = LayOut;
		UnityEngine.SceneManagement.SceneManager.LoadScene("MainScene");
		GameObject.Find("MainScene").AddComponent<MainSceneHandler>();
		Run(1);
	}

	// Runs one command line; false once the application has quit.
	public bool Execute(string line)
	{
		string[] a = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) return true;
		switch (a[0])
		{
			case "wait": Run(a.Length > 1 ? int.Parse(a[1]) : 1); break;
			case "press": Press(a[1], a.Length > 2 ? int.Parse(a[2]) : 0); break;
			case "touch": Mouse(a, true); break;
			case "drag": Mouse(a, true); break;
			case "release": StandIn.SetMouse(mouseX, mouseY, false); Run(1); break;
			case "back": StandIn.PressKey(KeyCode.Escape); Run(1); break;
			case "show": Show(); break;
			case "quit": Application.Quit(); break;
			default: output.WriteLine("unknown command: " + a[0]); break;
		}
		return !StandIn.HasQuit;
	}

	void Mouse(string[] a, bool down)
	{
		mouseX = float.Parse(a[1]);
		mouseY = float.Parse(a[2]);
		StandIn.SetMouse(mouseX, mouseY, down);
		Run(1);
	}

	void Press(string method, int n)
	{
		MonoBehaviour target = Scene.TopHandler;
		if (target == null) { output.WriteLine("nothing to press"); return; }
		if (Scene.IsLocked) { output.WriteLine("locked"); return; }
		// With no popup open, an open overlay (the world map's settings) takes the buttons the scene lacks.
		var targets = Scene.OpenPopups.Count > 0 ? new[] { target } :
			new[] { target }.Concat(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(m => m is IUIOverlay));
		// As in Unity, an exception in a button's method is logged and the game goes on.
		try
		{
			if (!targets.Any(t => Click(t, method)) && !(n > 0 && Click(Buttons(method).ElementAtOrDefault(n - 1), method)))
				output.WriteLine("no button " + method + " on " + target.GetType().Name);
		}
		catch (Exception e) { Debug.LogError(e); }
		Run(1);
	}

	// The active objects of the game's own making that take method (the map's levels, the cards), in the order
	// they were laid out: under the top popup, with none open under the scene and its overlay. One whose
	// collider is off (a locked minimap item) takes no tap.
	static MonoBehaviour[] Buttons(string method)
	{
		var roots = Scene.OpenPopups.Count > 0 ? new[] { Scene.TopHandler.transform } :
			UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
		return roots.SelectMany(r => r.gameObject.GetComponentsInChildren<MonoBehaviour>())
			.Where(m => m.gameObject.GetComponentsInChildren<BoxCollider>().All(b => b.enabled) && m.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(x => x.Name == method)).ToArray();
	}

	// A button method takes no argument or the clicked tk2dUIItem.
	static bool Click(MonoBehaviour target, string method)
	{
		if (Scene.Invoke(target, method, null)) return true;
		var button = new GameObject(method).AddComponent<tk2dUIItem>();
		UnityEngine.Object.Destroy(button.gameObject);
		return Scene.Invoke(target, method, new object[] { button });
	}

	void Run(int frames)
	{
		StandIn.RunFrames(frames);
	}

	// The play scene as it held its parts: the shooter below the board origin, the shooter's bubble
	// slots on it, and the touch area over the board.
	static void LayOut(Component added)
	{
		var demo = added as TutorialPuzzleCtrl;
		if (demo != null)
		{
			// The demo board: its top row under the top marker, the shooter and the drop line below it,
			// and the hand in the board's space, where the demo's aims point up at the board.
			demo.board.transform.localPosition = new Vector3(0, 4, 0);
			demo.hand.transform.SetParent(demo.board.transform, false);
			demo.top.localPosition = new Vector3(0, 4.5f, 0);
			demo.shooterPosition1.transform.localPosition = demo.shooterPosition2.transform.localPosition = new Vector3(0, -5, 0);
			demo.dropPosition1.transform.localPosition = demo.dropPosition2.transform.localPosition = new Vector3(0, -6, 0);
		}
		if (added is IPopupWnd)
		{
			// A popup's backdrop lies over the whole screen in front of the board, so a tap on it reaches no play.
			var backdrop = new GameObject("Backdrop");
			backdrop.transform.SetParent(added.transform, false);
			backdrop.transform.localPosition = new Vector3(0, 0, 1);
			backdrop.AddComponent<BoxCollider>().size = new Vector3(30, 30, 1);
		}
		var play = added as PlaySceneHandler;
		if (play == null) return;
		Transform board = play.puzzleCtrl.grid.transform.parent;
		play.shooter.transform.SetParent(board, false);
		foreach (var slot in new[] { play.puzzleCtrl.currentPosition, play.puzzleCtrl.nextPosition, play.puzzleCtrl.nextPositionTemp, play.puzzleCtrl.changePathPosition })
			slot.transform.SetParent(play.shooter.transform, false);
		var area = new GameObject("TouchArea") { tag = "_PlayTouchArea" };
		area.transform.SetParent(board, false);
		area.transform.localPosition = new Vector3(0, 0, 2);
		area.AddComponent<BoxCollider>().size = new Vector3(30, 24, 1);
	}

	void Show()
	{
		output.WriteLine("scene: " + Scene.CurrentSceneName);
		output.WriteLine("popups: " + string.Join(", ", Scene.OpenPopups));
		output.WriteLine("music: " + string.Join(", ", BMSound.Instance.bgm.Values.Where(v => v.end > Time.time).Select(v => v.clip)));
		foreach (var t in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
			if (t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text))
				output.WriteLine("  " + t.name + ": " + t.text);
	}
}
