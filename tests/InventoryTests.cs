/*
 * Drives the inventory end to end through a loaded chapter scene; InventoryRuleTests checks two
 * IInventory implementations directly. Open prepares each scene: it can write a save file first,
 * adds three items and a lamp-plus-oil recipe to the episode's item database, then runs an
 * optional extra setup. Tests act only through simulated mouse input (Press, Tap, TapCell,
 * Pointer, Click). They then read state back from the resolved InventoryDataBase and IInventory,
 * the ItemAndCellView objects, panel activity and the names of the sounds played.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Abandoned;
using Abandoned.Cola;
using Abandoned.Controllers;
using Abandoned.Items;
using Example;
using FenleZo;
using FenleZo.Abandoned.Model.Managers;
using FenleZo.Abandoned.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The inventory as the player runs it: picking up, selecting and using, combining, panels, saves, tutorial.</summary>
    public class InventoryTests : SceneTest
    {
        /// <summary>
        /// Open gives only key1 the key flag, and that flag sends it to the poach cells. Lit is the
        /// result of the lamp-and-oil recipe.
        /// </summary>
        private static readonly ItemType Lamp = ChapterScene.Lamp, Oil = new ItemType("oil"), Lit = new ItemType("lit"), Key = new ItemType("key1");
        /// <summary>
        /// Toggle and Poach are the screen positions of the two inventory buttons, and Away is the
        /// spot the tests park the pointer on, clear of the cells.
        /// </summary>
        private static readonly Vector2 Toggle = new Vector2(100, 100), Poach = new Vector2(1820, 100), Away = new Vector2(700, 500);

        private ChapterScene _scene;

        protected override bool ScriptsMustNotThrow => true;

        /// <summary>
        /// Both are resolved from the scene's container on each access.
        /// </summary>
        private InventoryDataBase Db => _scene.Context.Container.Resolve<InventoryDataBase>();
        private IInventory Inventory => _scene.Context.Container.Resolve<IInventory>();
        /// <summary>
        /// These are the names of the one-shot clips played on the managers' Sounds source, in play
        /// order. Tests compare whole sequences or skip earlier entries.
        /// </summary>
        private List<string> Sounds => _scene.Managers.transform.Find("Sounds").GetComponent<AudioSource>().PlayedOneShots.Select(c => c.name).ToList();
        /// <summary>
        /// The tests treat the n-th view found as cell n.
        /// </summary>
        private static ItemAndCellView View(int cell) => Object.FindObjectsOfType<ItemAndCellView>()[cell];
        private Transform Panel(string name) => _scene.Inventory.transform.Find(name);

        /// <summary>The chapter scene with oil, lit (the lamp and oil combined) and key1 beside the lamp, and the saved cells given.</summary>
        private ChapterScene Open(Action<ChapterScene> extra = null, params string[] saved)
        {
            // Saved uids fill the first cells in order, one of each. Writing the file before Load
            // means the inventory starts from it.
            if (saved.Length > 0)
            {
                var cells = saved.Select(uid => new Cell { Thing = new ItemType(uid), Quantity = 1 }).ToArray();
                Directory.CreateDirectory(Path.Combine(DataPath, "saves"));
                File.WriteAllText(SaveFile("ta1.inventory.txt"), JsonUtility.ToJson(new InventoryDataBase { Cells = cells, Size = 6 }));
            }
            _scene = Load(s =>
            {
                ItemDataBase items = s.Episode.ItemDataBase;
                // Each added entry gets a blank 8×8 icon sprite, so its cell view has something to
                // show.
                items.Items = items.Items.Concat(new[] { Oil, Lit, Key }.Select(t => new ItemDataBase.Data
                    { Type = t, key = t.Is(Key), Icon = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero) })).ToArray();
                // This replaces any recipes in the episode, leaving lamp plus oil giving lit as
                // the only one. Extra runs after this, so a test can replace the recipes again.
                items.Recipes = new[] { new ItemDataBase.Recipe { A = Lamp, B = Oil, Result = Lit } };
                extra?.Invoke(s);
            });
            // The screen-wide fade of room changes lets clicks through to the inventory, as the engine's prefab does.
            GameObject.Find("UI/Teleportation Animation").GetComponent<Image>().raycastTarget = false;
            return _scene;
        }

        /// <summary>A removable slot in the hall at x holding count of the item.</summary>
        private static ItemInput Slot(ChapterScene s, ItemType item, int count, int needed = 1, float x = -3)
        {
            // Here x is in world units inside the hall, Rooms[0]. The 2×2 collider lets a click at
            // the slot's position hit it, and the guid is built from the item name.
            var slot = ChapterScene.Child(s.Rooms[0].Items, item + " slot", new Vector3(x, 0)).AddComponent<ItemInput>();
            slot.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
            slot.guid.Value = item + "-slot";
            ChapterScene.Set(slot, "item", item);
            ChapterScene.Set(slot, "currentCount", count);
            ChapterScene.Set(slot, "neededQuantity", needed);
            return ChapterScene.Set(slot, "removable", true);
        }

        private static void Press(Vector2 screen, bool held)
        {
            // Each call is one frame with the mouse at the point and button 0 held or released, so
            // a press and a release take two frames.
            Input.SetMouse(screen);
            Input.SetButton(0, held);
            Host.Frame();
        }

        /// <summary>Presses and releases the mouse at a screen point, then lets a second pass.</summary>
        private static void Tap(Vector2 screen)
        {
            Press(screen, true);
            Press(screen, false);
            Host.Run(1f);
        }

        /// <summary>
        /// The cell rect's world position is used as a screen point, the same way the tests compare
        /// icon positions with screen coordinates.
        /// </summary>
        private static void TapCell(int cell) => Tap(View(cell).cellView.root.position);

        private static void Pointer(Vector2 screen)
        {
            // This moves the pointer without pressing and waits a second, long enough for a
            // selected item's icon to follow.
            Input.SetMouse(screen);
            Host.Run(1f);
        }

        /// <summary>
        /// A click 7.5 units right of the hall's centre moves to the second room. The way back
        /// clicks 7.5 units left of that room's centre.
        /// </summary>
        private void ToStudy() => Click(_scene.Rooms[0].transform.position + new Vector3(7.5f, 0));

        [Fact]
        public void ClickingAWorldItemFliesItIntoTheFirstCell()
        {
            Open();
            ToStudy();
            Vector2 world = _scene.Camera.WorldToScreenPoint(_scene.Item.transform.position);
            Press(world, true);
            RectTransform icon = View(0).itemView.root;

            // While the mouse is still pressed, the icon starts at the clicked item, so it is
            // nearer the press point than its cell. Only after the release and a second does it
            // sit on the cell.
            Assert.True(Vector2.Distance(icon.position, world) < Vector2.Distance(icon.position, View(0).cellView.root.position));
            Press(world, false);
            Host.Run(1f);
            Assert.Equal((Vector2)View(0).cellView.root.position, (Vector2)icon.position);
            Assert.True(icon.gameObject.activeSelf);
            Assert.True(Db.Cells[0].Contains(Lamp));
            Assert.Equal(0, _scene.Item.Count);
            Assert.Equal(new[] { "pickup" }, Sounds.Where(s => s == "pickup"));
        }

        /// <summary>
        /// Saved cells hold one item each, and Size is 6. A second lamp stacks onto cell 0 as
        /// quantity 2, shown as "2". Key1 goes to cell 7, which lies in the Poach panel like every
        /// cell from 6 on. A lamp beside saved oil takes cell 1. A quantity of 1 shows no number.
        /// </summary>
        [Theory]
        [InlineData("lamp", "lamp", 0, 2)] // onto the cell that holds it
        [InlineData("oil", "key1", 7, 1)]  // a key into key cell Size + 1
        [InlineData("oil", "lamp", 1, 1)]  // else the first empty cell
        public void APickedUpItemGoesToItsCell(string held, string picked, int cell, int quantity)
        {
            ItemInput slot = null;
            Open(s => slot = Slot(s, new ItemType(picked), 1), held);
            Click(slot.transform.position);

            Assert.True(Db.Cells[cell].Contains(new ItemType(picked)));
            Assert.Equal(quantity, Db.Cells[cell].Quantity);
            Assert.Equal(quantity > 1 ? "2" : "", View(cell).itemView.quantity.text);
            Assert.Equal(cell >= 6, View(cell).itemView.root.IsChildOf(Panel("Poach")));
        }

        [Theory]
        [InlineData(true, false)]  // another item selected
        [InlineData(false, true)]  // inventory full
        public void ASlotKeepsItsItemWhenHandsAreFullOrTheInventoryIs(bool selected, bool full)
        {
            ItemInput slot = null;
            // Ten saved items fill every cell, since a saved inventory is read back with ten
            // cells. In the other row, the oil in cell 0 is selected first.
            Open(s => slot = Slot(s, Lamp, 1), full ? Enumerable.Range(0, 10).Select(i => "thing" + i).ToArray() : new[] { "oil" });
            if (selected)
            {
                TapCell(0);
            }
            Click(slot.transform.position);

            Assert.Equal(1, slot.Count);
            Assert.False(Inventory.Contains(Lamp));
            // The tap that selects the oil plays pickup itself, so that first sound is skipped
            // before checking.
            Assert.DoesNotContain("pickup", Sounds.Skip(selected ? 1 : 0));
        }

        /// <summary>
        /// The expected Value is count over needed, so 1/1 gives 1.0 and 1/2 gives 0.5. An infinite
        /// lamp is used without leaving the inventory, so one stays and its icon remains shown.
        /// </summary>
        [Theory]
        [InlineData(false, 1, 0, 1.0)]
        [InlineData(true, 2, 1, 0.5)]  // an infinite item stays
        public void ASelectedItemFollowsThePointerAndGoesIntoTheSlotThatNeedsIt(bool infinite, int needed, int left, double value)
        {
            ItemInput slot = null;
            int used = 0;
            Open(s =>
            {
                s.Episode.ItemDataBase.Get(Lamp).Infinite = infinite;
                slot = Slot(s, Lamp, 0, needed);
                slot.ItemOnUse.AddListener(() => used++);
            }, "lamp");
            TapCell(0);
            Assert.Equal(Lamp, Inventory.Selected);
            Assert.True(View(0).cellView.selection.activeSelf);
            Assert.Contains("pickup", Sounds);
            Pointer(Away);
            Assert.Equal(Away, (Vector2)View(0).itemView.root.position);

            Click(slot.transform.position);
            Pointer(Away + Vector2.one);
            Assert.Equal((1, value, 1, left), (slot.Count, slot.Value, used, Inventory.Count(Lamp)));
            Assert.Equal(Item.None, Inventory.Selected);
            Assert.Equal(left > 0, View(0).itemView.root.gameObject.activeSelf);
            Assert.Equal((Vector2)View(0).cellView.root.position, (Vector2)View(0).itemView.root.position);
        }

        [Fact]
        public void ClickingTheDropZoneDropsTheSelection()
        {
            Open(s =>
            {
                GameObject zone = ChapterScene.Child(s.Inventory.transform.parent, "Drop zone");
                // The zone is a full-width band, 300 high, centred at (960, 900), so the later tap
                // at that point lands on it.
                zone.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 300);
                zone.transform.position = new Vector2(960, 900);
                zone.AddComponent<Image>();
                zone.AddComponent<DropZone>();
            }, "lamp");
            TapCell(0);
            Tap(new Vector2(960, 900));

            Assert.Equal(Item.None, Inventory.Selected);
            Assert.False(View(0).cellView.selection.activeSelf);
            Assert.Equal((Vector2)View(0).cellView.root.position, (Vector2)View(0).itemView.root.position);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ADraggedItemIsLetGoOnReleaseAndCombinesWhenDroppedOnACell(bool onOther)
        {
            Open(null, "lamp", "oil");
            Vector2 from = View(0).cellView.root.position, to = onOther ? (Vector2)View(1).cellView.root.position : Away;
            // Three held frames, at the start, halfway and the target, turn the press into a drag.
            // The icon is at the target before release and back on its own cell after.
            Press(from, true);
            Press(from + (to - from) * 0.5f, true);
            Press(to, true);
            Assert.Equal(to, (Vector2)View(0).itemView.root.position);
            Press(to, false);
            Pointer(Away + Vector2.one);

            Assert.Equal(Item.None, Inventory.Selected);
            Assert.Equal(from, (Vector2)View(0).itemView.root.position);
            // Only a release over cell 1 combines lamp with oil into lit and plays the combine
            // sound. Released at Away, both items stay.
            Assert.Equal(onOther, Inventory.Contains(Lit));
            Assert.Equal(!onOther, Inventory.Contains(Lamp) && Inventory.Contains(Oil));
            Assert.Equal(onOther, Sounds.Contains("combine"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]  // the pair listed the other way round
        public void SelectingOneItemAndClickingAnotherCombinesThem(bool swapped)
        {
            // One row swaps the recipe's A and B, and combining is expected to work either way
            // round.
            Open(s => s.Episode.ItemDataBase.Recipes = new[] { new ItemDataBase.Recipe { A = swapped ? Oil : Lamp, B = swapped ? Lamp : Oil, Result = Lit } }, "lamp", "oil");
            TapCell(0);
            TapCell(1);

            Assert.Equal(new[] { Lit }, Db.Cells.Where(c => !c.IsEmpty()).Select(c => c.Thing));
            Assert.Equal(Item.None, Inventory.Selected);
            Assert.Contains("combine", Sounds);
            // Lit lands in cell 0 with the database icon, and cell 1's icon is hidden once that
            // cell is emptied.
            Assert.Same(_scene.Episode.ItemDataBase.Get(Lit).Icon, View(0).itemView.icon.sprite);
            Assert.False(View(1).itemView.root.gameObject.activeSelf);
        }

        [Fact]
        public void ClickingAnItemThatDoesNotCombineSelectsItInstead()
        {
            // Oil and lit have no recipe, so the second tap moves the selection to lit instead of
            // combining. Oil's icon returns to its cell while lit's follows the pointer, and both
            // items stay.
            Open(null, "oil", "lit");
            TapCell(0);
            TapCell(1);
            Pointer(Away);

            Assert.Equal(Lit, Inventory.Selected);
            Assert.Equal((false, true), (View(0).cellView.selection.activeSelf, View(1).cellView.selection.activeSelf));
            Assert.Equal((Vector2)View(0).cellView.root.position, (Vector2)View(0).itemView.root.position);
            Assert.Equal(Away, (Vector2)View(1).itemView.root.position);
            Assert.Equal(2, Db.Cells.Count(c => !c.IsEmpty()));
        }

        [Fact]
        public void TheButtonsOpenAndCloseThePanels()
        {
            Open(null, "lamp");
            Assert.Equal((true, false), (Panel("Items").gameObject.activeSelf, Panel("Poach").gameObject.activeSelf));
            TapCell(0);
            // Closing the Items panel with the toggle also drops the selection.
            Tap(Toggle);
            Assert.False(Panel("Items").gameObject.activeSelf);
            Assert.Equal(Item.None, Inventory.Selected);
            Tap(Toggle);
            Assert.True(Panel("Items").gameObject.activeSelf);
            Tap(Poach);
            Assert.True(Panel("Poach").gameObject.activeSelf);
            Tap(Poach);
            Assert.False(Panel("Poach").gameObject.activeSelf);
            // Each button tap plays use, then close or open. The first pickup comes from selecting
            // the lamp.
            Assert.Equal(new[] { "pickup", "use", "close", "use", "open", "use", "open", "use", "close" }, Sounds);
        }

        [Fact]
        public void ATapOnAButtonOverTheRoomsEdgeDoesNotClickTheRoom()
        {
            Open();
            // The Poach button sits over the hall's right side, where a room click would lead on.
            // The tap must only open the panel and leave the location at Hall.
            Tap(Poach);
            Assert.True(Panel("Poach").gameObject.activeSelf);
            Assert.Equal("Hall", _scene.Map.LocationName);

            ToStudy();
            // Moving to the next room and picking up still work afterwards.
            Click(_scene.Item.transform.position);
            Assert.Equal(1, Inventory.Count(Lamp));
        }

        [Fact]
        public void WhileInputIsBlockedTheToggleOnlySoundsAndThePoachButtonStillWorks()
        {
            Open();
            BlockInputManager.Instance.AddBlock("test");
            // The block named "test" is held for the rest of the test. The toggle tap only plays
            // use and leaves Items open.
            Tap(Toggle);
            Tap(Poach);

            Assert.True(Panel("Items").gameObject.activeSelf);
            Assert.True(Panel("Poach").gameObject.activeSelf);  // OnPoach never looks at the block
            Assert.Equal(new[] { "use", "use", "open" }, Sounds);
        }

        [Fact]
        public void ARoomThatHidesTheInventoryHidesItUntilLeft()
        {
            Open(s => s.Rooms[1].hideInventory = true);
            ToStudy();
            Transform screen = _scene.Inventory.transform.parent;
            // In a room with hideInventory, Items, Toggle and Poach are hidden while the inventory
            // object itself stays active. Returning to the hall shows them again.
            string[] parts = { "Inventory/Items", "Toggle", "Poach" };
            Assert.All(parts, p => Assert.False(screen.Find(p).gameObject.activeSelf));
            Assert.True(_scene.Inventory.gameObject.activeSelf);

            Click(_scene.Rooms[1].transform.position - new Vector3(7.5f, 0));
            Assert.Equal("Hall", _scene.Map.LocationName);
            Assert.All(parts, p => Assert.True(screen.Find(p).gameObject.activeSelf));
        }

        [Fact]
        public void AnEnabledInventoryHiderHidesTheInventory()
        {
            GameObject hider = null;
            Open(s =>
            {
                hider = new GameObject("Hider");
                // The hider starts inactive so it has no effect during Load. Enabling it hides the
                // inventory, and disabling it shows the inventory again.
                hider.SetActive(false);
                hider.AddComponent<InventoryHider>();
            });
            hider.SetActive(true);
            Assert.False(_scene.Inventory.gameObject.activeSelf);
            hider.SetActive(false);
            Assert.True(_scene.Inventory.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(false, 0)]
        [InlineData(true, 5)]
        public void InverseOrderPutsTheFirstCellLast(bool inverse, int index)
        {
            // With six item cells, inverse order puts cell 0 at sibling index 5. Its icon then
            // lies at x = 400 + 110 × 5 = 950 instead of 400.
            Open(s => s.Inventory.isInverseOrder = inverse, "lamp");

            Assert.Equal(inverse, InventoryView.IsInverseOrder);
            Assert.Equal(index, View(0).cellView.root.GetSiblingIndex());
            Assert.Equal(new Vector2(400 + 110 * index, 100), (Vector2)View(0).itemView.root.position);
        }

        [Fact]
        public void ThePickedUpItemIsSavedOnLeavingTheRoomAndBackOnTheNextStart()
        {
            Open();
            Assert.All(Db.Cells, c => Assert.True(c.IsEmpty()));
            ToStudy();
            Click(_scene.Item.transform.position);
            // Picking up writes nothing. The file appears once the player leaves the room, holding
            // one lamp in cell 0 among ten cells.
            Assert.False(File.Exists(SaveFile("ta1.inventory.txt")));
            Click(_scene.Rooms[1].transform.position - new Vector3(7.5f, 0));

            var saved = JsonUtility.FromJson<InventoryDataBase>(File.ReadAllText(SaveFile("ta1.inventory.txt")));
            Assert.Equal(("lamp", 1, 10), (saved.Cells[0].Thing.Uid, saved.Cells[0].Quantity, saved.Cells.Length));
            // After the host reset, the scene is opened again without saved cells, so the lamp
            // must come from the file. The world item is also not offered again.
            Host.Reset();
            Open();
            Assert.Equal(new[] { Lamp }, Db.Cells.Where(c => !c.IsEmpty()).Select(c => c.Thing));
            Assert.True(View(0).itemView.root.gameObject.activeSelf);
            Assert.Equal(0, _scene.Item.Count);
        }

        [Fact]
        public void TheTutorialLetsOnlyItsItemBeSelected()
        {
            Open(null, "lamp", "oil");
            // A tutorial for an item that is not held does not start.
            TutorialTa3.Instance.StartTutorial("stone");
            Assert.False(GlobalContext.Instance.isTutorTa3Active);

            TutorialTa3.Instance.StartTutorial("lamp");
            Assert.True(View(0).itemView.currentTutor.gameObject.activeSelf);
            // During the lamp tutorial, tapping another cell selects nothing and the room click is
            // ignored, so the player stays in the hall. Tapping the lamp selects it, ends the
            // tutorial and hides its marker.
            TapCell(1);
            Assert.Equal(Item.None, Inventory.Selected);
            ToStudy();
            Assert.Equal("Hall", _scene.Map.LocationName);

            TapCell(0);
            Assert.Equal(Lamp, Inventory.Selected);
            Assert.False(View(0).itemView.currentTutor.gameObject.activeSelf);
            Assert.False(GlobalContext.Instance.isTutorTa3Active);
        }

        [Fact]
        public void ANoteOpensWithItsHeadingAndMessageAndCloses()
        {
            NoteView view = null;
            Open(s =>
            {
                s.Episode.Notes.Notes = new[] { new Note { Uid = "n1", Heading = "Diary", Message = "Gone north" } };
                view = ChapterScene.Child(s.Inventory.transform.parent, "Note").AddComponent<NoteView>();
                // The view's private text fields and the installer's _noteView are set by name
                // during Load, so the resolved NoteController works with this view.
                ChapterScene.Set(view, "_heading", ChapterScene.Child(view.transform, "Heading").AddComponent<Text>());
                ChapterScene.Set(view, "_message", ChapterScene.Child(view.transform, "Message").AddComponent<Text>());
                view.gameObject.SetActive(false);
                ChapterScene.Set(s.InventoryInstaller, "_noteView", view);
            });
            var notes = _scene.Context.Container.Resolve<NoteController>();
            // An unknown uid throws NullReferenceException and leaves the view hidden.
            Assert.Throws<NullReferenceException>(() => notes.Open("n2"));
            Assert.False(view.gameObject.activeSelf);

            notes.Open("n1");
            Assert.True(view.gameObject.activeSelf);
            Assert.Equal(("Diary", "Gone north"), (view.transform.Find("Heading").GetComponent<Text>().text, view.transform.Find("Message").GetComponent<Text>().text));
            notes.Close();
            Assert.False(view.gameObject.activeSelf);
        }

        [Fact]
        public void SecretsShowOneByOneAndAreAvailableOnlyWhenAllFourAre()
        {
            GameObject[] shown = null;
            Open(s =>
            {
                var view = ChapterScene.Child(s.Inventory.transform.parent, "Secrets").AddComponent<SecretView>();
                shown = Enumerable.Range(0, 4).Select(i => ChapterScene.Child(view.transform, "Secret" + i)).ToArray();
                Array.ForEach(shown, g => g.SetActive(false));
                // Four hidden children stand for the secrets and are wired into the view and the
                // installer by field name.
                ChapterScene.Set(view, "_secrets", shown);
                ChapterScene.Set(s.InventoryInstaller, "_secretView", view);
            });
            var secrets = _scene.Context.Container.Resolve<SecretContoller>();
            secrets.Activate(2);
            Assert.Equal(new[] { false, false, true, false }, shown.Select(g => g.activeSelf));
            // Initialize is expected to show secret 2 again from the controller's own state after
            // its object was hidden by hand.
            shown[2].SetActive(false);
            secrets.Initialize();
            Assert.True(shown[2].activeSelf);

            // Available stays false until the fourth secret is activated. Index 4 is past the four
            // and throws.
            foreach (int i in new[] { 0, 1, 3 })
            {
                Assert.False(secrets.Available());
                secrets.Activate(i);
            }
            Assert.True(secrets.Available());
            Assert.All(shown, g => Assert.True(g.activeSelf));
            Assert.Throws<IndexOutOfRangeException>(() => secrets.Activate(4));
        }
    }

    /// <summary>The two inventories' own rules, without the scene.</summary>
    public class InventoryRuleTests
    {
        private static readonly ItemType Lamp = new ItemType("lamp"), Oil = new ItemType("oil");

        [Fact]
        public void AbandonedInventoryCountsStacksAndThrowsOnAbsentItems()
        {
            var items = ScriptableObject.CreateInstance<ItemDataBase>();
            items.Items = new[] { new ItemDataBase.Data { Type = Lamp, Infinite = true } };
            // The inventory is built from a default InventoryInstaller.Settings and an item
            // database in which the lamp is infinite.
            var inventory = new AbandonedInventory(new InventoryDataBase(new InventoryInstaller.Settings()), items);
            Assert.False(inventory.Put(Item.None));
            // Assert.Throws requires exactly System.Exception, not a subtype. Selecting or
            // removing an absent item throws, and so does selecting Item.None.
            Assert.Throws<Exception>(() => inventory.Select(Lamp));
            Assert.Throws<Exception>(() => inventory.Remove(Lamp));
            Assert.Throws<Exception>(() => inventory.Select(Item.None));

            // Two puts stack into a count of 2, and the forced removal takes one and clears the
            // selection.
            inventory.Put(Lamp);
            inventory.Put(Lamp);
            inventory.Select(Lamp);
            Assert.Equal((2, 0, true, false), (inventory.Count(Lamp), inventory.Count(Oil), inventory.Contains(Lamp), inventory.Contains(Item.None)));
            inventory.Remove(Lamp, true);  // forced, so even an infinite item goes
            Assert.Equal((1, Item.None), (inventory.Count(Lamp), inventory.Selected));
            // Combining with Item.None fails, and Clear leaves nothing behind.
            Assert.False(inventory.Combine(Lamp, Item.None));
            inventory.Clear();
            Assert.Equal((0, false), (inventory.Count(Lamp), inventory.Contains(Lamp)));
        }

        [Fact]
        public void MockInventoryIsAListThatLogsEachCallAndNeverCombines()
        {
            // Console output goes into a StringWriter so each logged call can be checked. It is
            // restored in finally even if an assertion fails.
            var log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                var inventory = new MockInventory();
                Assert.False(inventory.Put(Item.None));
                inventory.Put(Lamp);
                inventory.Put(Lamp);
                inventory.Put(Oil);
                // Selecting an item that is not held leaves Selected at Item.None, and removing it
                // changes nothing. Removing one lamp of two leaves one.
                inventory.Select(new ItemType("lit"));
                Assert.Equal(Item.None, inventory.Selected);
                inventory.Select(Lamp);
                Assert.Equal(Lamp, inventory.Selected);
                inventory.Remove(new ItemType("lit"));
                inventory.Remove(Lamp);
                Assert.Equal((1, true, false), (inventory.Count(Lamp), inventory.Contains(Oil), inventory.Combine(Lamp, Oil)));
                inventory.Deselect();
                inventory.Clear();
                Assert.Equal((Item.None, false), (inventory.Selected, inventory.Contains(Oil)));
            }
            finally
            {
                Console.SetOut(console);
            }
            // Only the presence of each line in the log is checked, not the order of the calls.
            foreach (string call in new[] { "Put lamp", "Select lit", "Remove lit", "Count of lamp", "Contains oil", "Return selected", "Deselect", "Clear" })
            {
                Assert.Contains("Inventory: " + call, log.ToString());
            }
        }
    }
}
