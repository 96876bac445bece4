// The start: does Unity's part and no more. It loads the first scene, MainScene, with its MainSceneHandler,
// runs frames, and carries out the typed commands of a player.
using System;
using System.IO;
using System.Linq;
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
		StandIn.Reset();
		UnityEngine.SceneManagement.SceneManager.LoadScene("MainScene");
		GameObject.Find("MainScene").AddComponent<MainSceneHandler>();
		Run(1);
	}

	// Runs one command line; false once the player quits.
	public bool Execute(string line)
	{
		string[] a = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) return true;
		switch (a[0])
		{
			case "wait": Run(a.Length > 1 ? int.Parse(a[1]) : 1); break;
			case "press": Press(a[1]); break;
			case "touch": Mouse(a, true); break;
			case "drag": Mouse(a, true); break;
			case "release": StandIn.SetMouse(mouseX, mouseY, false); Run(1); break;
			case "back": StandIn.PressKey(KeyCode.Escape); Run(1); break;
			case "show": Show(); break;
			case "quit": return false;
			default: output.WriteLine("unknown command: " + a[0]); break;
		}
		return true;
	}

	void Mouse(string[] a, bool down)
	{
		mouseX = float.Parse(a[1]);
		mouseY = float.Parse(a[2]);
		StandIn.SetMouse(mouseX, mouseY, down);
		Run(1);
	}

	void Press(string method)
	{
		MonoBehaviour target = Scene.TopHandler;
		if (target == null) { output.WriteLine("nothing to press"); return; }
		if (Scene.IsLocked) { output.WriteLine("locked"); return; }
		target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		Run(1);
	}

	void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			StandIn.RunFrame();
			PlaceTouchArea();
		}
	}

	// The play scene's touch area over the board, as the scene would have held it.
	void PlaceTouchArea()
	{
		var puzzle = UnityEngine.Object.FindObjectOfType<PuzzleCtrl>();
		if (puzzle == null || GameObject.FindWithTag("_PlayTouchArea") != null) return;
		var area = new GameObject("TouchArea") { tag = "_PlayTouchArea" };
		area.transform.SetParent(puzzle.transform.root);
		var box = area.AddComponent<BoxCollider>();
		box.size = new Vector3(Coordinate.sizeX * Coordinate.width, Coordinate.sizeY * 16, 1);
		area.transform.position = puzzle.transform.position + new Vector3(0, -Coordinate.sizeY * 6, 0);
	}

	void Show()
	{
		output.WriteLine("scene: " + Scene.CurrentSceneName);
		output.WriteLine("popups: " + string.Join(", ", Scene.OpenPopups));
		foreach (var t in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
			if (t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text))
				output.WriteLine("  " + t.name + ": " + t.text);
	}
}
