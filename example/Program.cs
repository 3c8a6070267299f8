// The start: does the engine's part for the chapter scene "ta1" (loads it and runs the frame loop),
// clicks the right edge of the room and then the item, and prints what the player has.
using System;
using System.IO;
using System.Linq;
using Abandoned;
using Abandoned.Items;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "abandoned-example");
            Console.WriteLine("Saves in " + Application.persistentDataPath);
            ChapterScene.Register();
            SceneManager.LoadScene(ChapterScene.Name);
            Host.Run(0.5f);
            ChapterScene scene = ChapterScene.Current;
            Console.WriteLine("Starts in: " + scene.Map.LocationName);

            Location room = scene.Map.GetLocation(scene.Map.LocationName);
            if (scene.Map.GetLocation(room, TransitionType.Right) != null)
            {
                Click(scene.Camera, room.transform.position + new Vector3(7.5f, 0));
                Console.WriteLine("After clicking the right edge: " + scene.Map.LocationName);
            }

            Click(scene.Camera, scene.Item.transform.position);
            Console.WriteLine("Room: " + scene.Map.LocationName);
            Console.WriteLine("Inventory: " + string.Join(", ", scene.Context.Container.Resolve<InventoryDataBase>().Cells
                .Where(c => !c.IsEmpty()).Select(c => c.Thing + " x" + c.Quantity)));
            foreach (string file in Directory.GetFiles(Path.Combine(Application.persistentDataPath, "saves")).OrderBy(f => f))
            {
                Console.WriteLine("  " + Path.GetFileName(file) + ": " + File.ReadAllText(file).Replace("\n", " "));
            }
        }

        /// <summary>Presses and releases the mouse over a world point, then lets a second pass.</summary>
        public static void Click(Camera camera, Vector3 world)
        {
            Input.SetMouse(camera.WorldToScreenPoint(world));
            Input.SetButton(0, true);
            Host.Frame();
            Input.SetButton(0, false);
            Host.Run(1f);
        }
    }
}
