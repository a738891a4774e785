using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Category = SceneData.SceneCategory;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class Games8ScratchTmp
	{
		static void Run(string script)
		{
			foreach (var l in File.ReadAllLines(script)) { if (l.Length == 0) continue; Console.WriteLine("> " + l); Shell.Execute(l); }
		}

		[Fact]
		public void Scratch()
		{
			using var app = new AppRun(server: Environment.GetEnvironmentVariable("G8_SERVER") == "1");
			var scene = Enum.Parse<Category>(Environment.GetEnvironmentVariable("G8_SCENE"));
			if (scene == Category.PuzzlesGame)
			{
				app.WaitFor(() => SceneManager.Instance.CurrentSceneName == "World" && !SceneManager.IsLoading, 60f);
				BundlesManager.Instance.Load(scene);
				app.WaitFor(() => BundlesManager.Instance.IsResourcesBundleReady(scene), 20f);
			}
			else app.Wait(4f);
			foreach (var c in Camera.allCameras) Console.WriteLine("CAM " + c.transform.root.name + "/" + c.name + " " + c.transform.position.x + "," + c.transform.position.y + " tag=" + c.tag + " main=" + (Camera.main == c));
			Application.LoadLevelAdditive(scene.ToString());
			app.Wait(0.2f);
			var b = Object.FindObjectOfType<BundlesManager>();
			b._disableBundles = true;
			SceneManager.Instance.LoadScene(scene, false);
			b._disableBundles = false;
			var script = Environment.GetEnvironmentVariable("G8_SCRIPT");
			if (script == "auto-cd")
			{
				app.Wait(1f);
				void X(string l) { Console.WriteLine("> " + l); Shell.Execute(l); }
				X("show ConnectDotsGame/Levels");
				var level = Object.FindObjectsOfType<ConnectDotsLevel>().Single();
				var cam = Object.FindObjectOfType<ConnectDotsGameController>()._camera;
				string P(Vector3 w) { var v = cam.WorldToScreenPoint(w); return Mathf.Round(v.x) + " " + Mathf.Round(v.y); }
				var d = level.Dots.Select(x => x.transform.position).ToArray();
				X("touch " + P(d[0])); X("move " + P(d[1])); X("move " + P((d[1] + d[2]) / 2)); X("show DrawnLine"); X("lift"); X("show DrawnLine");
				X("show ConnectDotsGame/Levels/" + level.name);
				X("touch " + P(d[1]));
				for (int i = 2; i <= d.Length; i++) X("move " + P(d[i % d.Length]));
				X("show DrawnLine"); X("lift"); X("wait 1.6"); X("show ConnectDotsGame/Levels/" + level.name); X("wait 3.4"); X("show ConnectDotsGame/Levels/" + level.name);
				X("press ConnectDotsGame/Levels/" + level.name + "/Picture"); X("wait 0.3"); X("show ConnectDotsGame/Levels/" + level.name + "/Picture"); X("show AudioManager");
				X("release ConnectDotsGame/Levels/" + level.name + "/Picture"); X("wait 0.3"); X("show ConnectDotsGame/Levels/" + level.name + "/Picture");
				X("tap ConnectDotsGame/UI/Forward"); X("wait 3"); X("show ConnectDotsGame/Levels");
				return;
			}
			if (script == "auto-pz")
			{
				void X(string l) { Console.WriteLine("> " + l); Shell.Execute(l); }
				X("wait 1"); X("show PuzzlesGame/UI/Hub");
				X("tap PuzzlesGame/UI/Hub/List/Puzzle4"); X("wait 2"); X("show PuzzlesGame/UI/PuzzleGame"); X("show WindowsManager");
				X("tap PuzzlesGame/UI/Hub/List/Puzzle1"); X("wait 3"); X("show PuzzlesGame/UI/PuzzleGame");
				var root = GameObject.Find("puzzle_01(Clone)");
				string D(int k) { var a = Shell.Find("puzzle_01(Clone)/Pieces/Piece" + k).transform.localPosition; var b = Shell.Find("puzzle_01(Clone)/Board/Slot" + k).transform.localPosition; return Mathf.Round((b.x - a.x) / 0.96f) + " " + Mathf.Round((b.y - a.y) / 0.96f); }
				X("drag puzzle_01(Clone)/Pieces/Piece1 200 100"); X("show puzzle_01(Clone)/Pieces/Piece1"); X("wait 1"); X("show puzzle_01(Clone)/Pieces/Piece1");
				for (int k = 1; k <= 3; k++) { X("drag puzzle_01(Clone)/Pieces/Piece" + k + " " + D(k)); X("wait 0.5"); X("show puzzle_01(Clone)/Pieces/Piece" + k); }
				X("show AudioManager"); X("show puzzle_01(Clone)"); X("wait 9"); X("show PuzzlesGame/UI/PuzzleGame");
				for (int t = 0; t < 40; t++) { Shell.Wait(0.5f); foreach (var a in Object.FindObjectsOfType<AntController>()) Console.WriteLine("F " + a.name + " " + string.Join(",", typeof(AntController).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Where(f => f.FieldType == typeof(float) || f.FieldType.IsEnum || f.FieldType == typeof(int)).Select(f => f.Name + "=" + f.GetValue(a)))); Console.WriteLine("T " + Time.time.ToString("0.0") + " " + string.Join(" | ", Object.FindObjectsOfType<AntController>().Select(a => a.name + " " + (a.transform.position.x.ToString("0.000") + "," + a.transform.position.y.ToString("0.000")) + " " + a.transform.localPosition.x.ToString("0")))); } X("show PuzzlesGame/UI/PuzzleGame/Ants"); var ant = Object.FindObjectOfType<AntController>(); if (ant) { X("tap PuzzlesGame/UI/PuzzleGame/Ants/" + ant.name); X("wait 0.5"); X("show PuzzlesGame/UI/PuzzleGame/Ants"); X("wait 3"); X("show PuzzlesGame/UI/PuzzleGame/Ants"); }
				foreach (var e in EngineLoop.Errors) Console.WriteLine("ERR " + e.GetType().Name + " " + e.StackTrace?.Split('\n')[0]);
				X("tap PuzzlesGame/UI/Back"); X("wait 1.5"); X("show PuzzlesGame/UI"); X("tap PuzzlesGame/UI/Back"); X("wait 2"); Console.WriteLine("current scene: " + SceneManager.Instance.CurrentSceneName);
				return;
			}
			Run(script);
		}
	}
}
