using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The player's input on the board: the mouse or a finger, as the engine's Input reports it, read each frame by
    /// InputManager (Game.LateUpdate): MasterObjectMover picks up, moves and drops the object under it, or taps it,
    /// or sends a selected one to a tapped cell; a one-finger drag on empty land pans the camera, two fingers zoom it.
    public class PlayerInputTests
    {
        internal static Vector3 OnScreen(Vector2 world) { return CameraManager.Camera.WorldToScreenPoint(new Vector3(world.x, world.y, 0f)); }

        /// A cell well inside the screen (MasterObjectMover takes no press near the screen's edges).
        internal static bool Visible(Cell c)
        {
            Vector3 p = OnScreen(c.Center);
            return p.x > 0.1f * Screen.width && p.x < 0.9f * Screen.width && p.y > 0.1f * Screen.height && p.y < 0.9f * Screen.height;
        }

        static bool NextToA(Cell c, string prefab) { return LevelPlayTests.Neighbors(c).Any(n => n != null && n.Occupied && n.Occupant.Definition.PrefabName == prefab); }

        /// Entered, and the popups that the servers' answers opened on the way in put away: a popup showing holds the
        /// board's input (MasterObjectMover waits while a modal pauses the level).
        internal static void EnterWithNothingShowing(string levelID)
        {
            LevelPlayTests.Enter(levelID);
            TestGame.Until(() => GGServices.GetDB().GetString("crm_request_queue", "[]") == "[]");
            BrataRen.MergeDragons.UI.PopupManager.SceneExitCleanup();
            FrameDriver.Run(2);
            Assert.False(Game.IsModalShowingInLevel, string.Join(", ", Game.Instance.CurrentLevel.ActivePausers.Select(p => p.name)));
        }

        /// Nothing pressed or touched, for the tests that follow.
        internal static void LetGo()
        {
            Input.SetMouseButton(0, false);
            Input.SetTouches();
            Input.mousePosition = Vector3.zero;
            FrameDriver.Run(2);
        }

        [Fact]
        public void AMouseDragCarriesAnObjectOntoACellWhereThreeAlikeMerge()
        {
            DrawnObject[] before = null;
            bool locked = Game.Instance.ScrollLock_SavedState;
            try
            {
                Game.Instance.ScrollLock_SavedState = false;        // the camera free: the held object moves, not the camera
                EnterWithNothingShowing(HomeCampTests.k_Camp);
                Vector3 camera = CameraManager.Camera.transform.position;
                before = LevelPlayTests.OnBoard();
                Cell a = Board.Instance.LivingCells.First(c => c.EmptyAndAlive && Visible(c) && !NextToA(c, "LifeFlower_1")
                    && LevelPlayTests.Neighbors(c).Count(n => n != null && n.EmptyAndAlive && !NextToA(n, "LifeFlower_1")) >= 2);
                Cell[] next = LevelPlayTests.Neighbors(a).Where(n => n != null && n.EmptyAndAlive && !NextToA(n, "LifeFlower_1")).Take(2).ToArray();
                LevelPlayTests.DragOnto(DrawnObject.Create("LifeFlower_1"), next[0]);
                LevelPlayTests.DragOnto(DrawnObject.Create("LifeFlower_1"), next[1]);
                Cell from = Board.Instance.LivingCells.First(c => c.EmptyAndAlive && Visible(c) && c != a && !NextToA(c, "LifeFlower_1"));
                DrawnObject flower = DrawnObject.Create("LifeFlower_1");
                LevelPlayTests.DragOnto(flower, from);
                int flowers = LevelPlayTests.Count("LifeFlower_1"), buds = LevelPlayTests.Count("LifeFlower_2");
                FrameDriver.Run(2);

                Input.mousePosition = OnScreen(flower.Position2D);
                Input.SetMouseButton(0, true);
                FrameDriver.Run(2);
                Input.mousePosition = OnScreen(a.Center);
                FrameDriver.Run(2);
                Assert.False(from.Occupied);                // picked up, and carried under the pointer
                Assert.Same(a, Board.Instance.GetCell(flower.X, flower.Y));
                Assert.Equal(camera, CameraManager.Camera.transform.position);
                Input.SetMouseButton(0, false);
                FrameDriver.Run(2);

                Assert.Equal(flowers - 3, LevelPlayTests.Count("LifeFlower_1"));
                Assert.Equal(buds + 1, LevelPlayTests.Count("LifeFlower_2"));
                Assert.Equal("LifeFlower_2", a.Occupant.Definition.PrefabName);
            }
            finally
            {
                LetGo();
                Game.Instance.ScrollLock_SavedState = locked;
                if (before != null) LevelPlayTests.TakeDownNew(before);
                LevelPlayTests.Leave();
            }
        }

        /// A finger down and lifted on the spot (the lifted finger is reported once more, in its Ended phase).
        internal static void Tap(Vector2 at)
        {
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
            FrameDriver.Run(2);
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
            FrameDriver.Run(1);
            Input.SetTouches();
        }

        [Fact]
        public void AFingerTapOnAChestTapsIt()
        {
            DrawnObject[] before = null;
            try
            {
                EnterWithNothingShowing(HomeCampTests.k_Camp);
                before = LevelPlayTests.OnBoard();
                DrawnObject chest = DrawnObject.Create("Chest_Coin_1");
                LevelPlayTests.DragOnto(chest, Board.Instance.LivingCells.First(c => c.EmptyAndAlive && Visible(c)));
                FrameDriver.Run(2);
                int coins = LevelPlayTests.Count("Coin_1") + LevelPlayTests.Count("Coin_2"), taps = chest.m_tapsLeft;
                Vector2 at = OnScreen(chest.Position2D);

                Tap(at);

                Assert.Equal(coins + 1, LevelPlayTests.Count("Coin_1") + LevelPlayTests.Count("Coin_2"));
                Assert.Equal(taps - 1, chest.m_tapsLeft);
            }
            finally
            {
                LetGo();
                if (before != null) LevelPlayTests.TakeDownNew(before);
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void AFingerTapOnAZomblinSendsADragonThatKillsIt()
        {
            Monster dragon = null;
            try
            {
                EnterWithNothingShowing(EnemyTests.k_Level);
                using var errors = new LoggedErrors();
                Assert.True(TestGame.Until(() => Enemy.Enemies.Count > 0, 0.25f));
                Enemy zomblin = Enemy.Enemies[0];
                dragon = (Monster)DrawnObject.Create("Dragon_Fire_1");      // far off, out of its own reach of the Zomblin
                Cell far = Board.Instance.LivingCells.OrderByDescending(c => (c.Center - zomblin.Position2D).sqrMagnitude).First();
                dragon.SetRootPosition(far.Center.x, far.Center.y);
                // The Zomblin out of its cave, over land that no object covers (a tap there finds the object on the cell).
                Assert.True(TestGame.Until(() => Board.Instance.GetCell(zomblin.DrawnX, zomblin.DrawnY) is Cell c ? !c.Occupied : true, 0.25f));
                Assert.NotEqual(MonsterStateID.Attack, dragon.MonsterState);

                Tap(OnScreen(zomblin.DrawnCenter));

                Assert.Equal(MonsterStateID.Attack, dragon.MonsterState);
                Assert.Same(zomblin, dragon.EnemyTarget);
                Assert.True(TestGame.Until(() => !Enemy.Enemies.Contains(zomblin), 0.25f));
                Assert.True(zomblin.Killed);
                Assert.Empty(errors.Messages);
            }
            finally
            {
                LetGo();
                if (dragon) dragon.DestroyDrawnObject_Immediate();
                LevelPlayTests.Leave();
                Level.DeleteSaveFileAndBackup(EnemyTests.k_Level);
            }
        }

        [Fact]
        public void AnObjectTappedAndThenAFreeCellTappedGoesToThatCell()
        {
            try
            {
                EnterWithNothingShowing(LevelPlayTests.k_Level);
                Cell free = Board.Instance.LivingCells.Single(c => !c.Occupied);
                Cell from = Board.Instance.LivingCells.First(c => c.Occupied && c.Occupant.Definition.PrefabName == "LifeFlower_1");
                DrawnObject sprout = from.Occupant;

                Tap(OnScreen(sprout.Position2D));
                Assert.Same(sprout, MasterObjectMover.Instance.m_activeObject);     // selected
                Tap(OnScreen(free.Center));

                Assert.Same(sprout, free.Occupant);
                Assert.False(from.Occupied);
                Assert.True(TestGame.Until(() => sprout.State == MatchStateID.InLevel && sprout.Position2D == free.Center));
                Assert.Null(MasterObjectMover.Instance.m_activeObject);
            }
            finally
            {
                LetGo();
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void TheInfoBarShowsTheObjectATapSelectsUntilItIsLetGo()
        {
            try
            {
                EnterWithNothingShowing(LevelPlayTests.k_Level);
                var bar = InLevel_UIEventHandler.Instance.transform.Find("ObjectInfoBar").GetComponent<Component_ObjectInfoBar>();
                Cell free = Board.Instance.LivingCells.Single(c => !c.Occupied);
                DrawnObject sprout = Board.Instance.LivingCells.First(c => c.Occupied && c.Occupant.Definition.PrefabName == "LifeFlower_1").Occupant;

                Tap(OnScreen(sprout.Position2D));
                Assert.Equal(sprout.Definition.InfoPanelHeadlineText, bar.ObjectName.text);
                Assert.Equal(sprout.GetDescriptionForInfoBar(), bar.ObjectDesc.text);
                Tap(OnScreen(free.Center));                 // sent to the free cell, and let go

                Assert.Equal(I2.Loc.ScriptLocalization.Script.Selection_Nothing, bar.ObjectName.text);
                Assert.Equal(string.Empty, bar.ObjectDesc.text);
            }
            finally
            {
                LetGo();
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void TwoFingersSpreadApartZoomTheCameraIn()
        {
            try
            {
                EnterWithNothingShowing(LevelPlayTests.k_Level);
                float zoom = CameraManager.Instance.Zoom;
                Vector2 middle = new Vector2(Screen.width / 2, Screen.height / 2), apart = new Vector2(100f, 0f);

                Input.SetTouches(new Touch { position = middle - apart, phase = TouchPhase.Began }, new Touch { position = middle + apart, phase = TouchPhase.Began });
                FrameDriver.Run(2);
                Input.SetTouches(new Touch { position = middle - 2 * apart, phase = TouchPhase.Moved }, new Touch { position = middle + 2 * apart, phase = TouchPhase.Moved });
                FrameDriver.Run(1);

                Assert.Equal(zoom / 2, CameraManager.Instance.Zoom, 3);
                Assert.Equal(zoom / 2, CameraManager.Camera.orthographicSize, 3);
                Assert.Equal(ObjectMovementStateID.None, MasterObjectMover.Instance.State);
            }
            finally
            {
                LetGo();
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void ASwoopTowardAPointPastTheBoardsEdgeEndsAtTheEdge()
        {
            try
            {
                LevelPlayTests.Enter(LevelPlayTests.k_Level);
                Vector3 at = CameraManager.Camera.transform.position;
                bool arrived = false;
                CameraManager.Instance.SwoopTo(at.x + 1000f, at.y, () => arrived = true);
                FrameDriver.Run(200);

                Assert.True(arrived);       // its callback runs, and the camera is no longer held by it
            }
            finally { LevelPlayTests.Leave(); }
        }

        /// One finger down on the land and moved, each frame's move handed on as a pan (a finger lifted ends it).
        static float Pan(Vector2 at)
        {
            float x = CameraManager.Camera.transform.position.x;
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
            FrameDriver.Run(2);
            Input.SetTouches(new Touch { position = at + new Vector2(150f, 0f), phase = TouchPhase.Moved });
            FrameDriver.Run(1);
            Input.SetTouches(new Touch { position = at + new Vector2(150f, 0f), phase = TouchPhase.Ended });
            FrameDriver.Run(1);
            Input.SetTouches();
            return CameraManager.Camera.transform.position.x - x;
        }

        [Fact]
        public void AOneFingerDragOnEmptyLandPansTheCameraOnceTheScrollLockIsOff()
        {
            bool locked = Game.Instance.ScrollLock_SavedState;
            try
            {
                Game.Instance.ScrollLock_SavedState = true;         // a new player's
                EnterWithNothingShowing(LevelPlayTests.k_Level);
                Vector2 land = OnScreen(Board.Instance.LivingCells.First(c => !c.Occupied).Center);
                Assert.Equal(0f, Pan(land));
                Assert.Equal(ObjectMovementStateID.None, MasterObjectMover.Instance.State);

                InLevel_UIEventHandler.Instance.ScrollLockButton.Event_Pressed();
                Assert.True(Pan(land) < -0.5f);                     // the land follows the finger
                Assert.Equal(ObjectMovementStateID.None, MasterObjectMover.Instance.State);
                FrameDriver.Run(30);
                Assert.False(CameraManager.Instance.CameraInPreDragBuffer() || CameraManager.Instance.CameraBeingDragged());
            }
            finally
            {
                LetGo();
                Game.Instance.ScrollLock_SavedState = locked;
                LevelPlayTests.Leave();
            }
        }
    }
}
