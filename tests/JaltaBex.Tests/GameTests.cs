/*
 * Plays the PopHexagon scene the way input reaches it. Taps go through the fixture, and drags are
 * touch_began, touch_move and touch_ended calls between slot and cell positions, with fx.step
 * moving time on between them. The constructor clears state left by an earlier check (open panels,
 * item mode, a selected piece) and restarts, so every check begins on an empty board with three
 * fresh pieces. Helpers find slots, the pieces in them and board cells, or fill cells directly.
 * The checks then assert on cell types, scoreForward, the shown score, open panels, saved data and
 * captured console output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaBex;
using JaltaBex.PHGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Xunit;
using Scene = JaltaBex.PHGame.PopHexagon;

namespace JaltaBexTests
{
    /// <summary>
    /// The game's jobs, played through the scene the way the mouse path hands it touches.
    /// </summary>
    [Collection("game")]
    public class GameTests
    {
        private readonly GameFixture fx;

        public GameTests(GameFixture fx)
        {
            this.fx = fx;
            // Each test starts a new game on an empty board with no panel open.
            foreach (var node in fx.scene.uiLayer.children.ToArray())
            {
                if (node is UIGameOver || node is UISettings || node is UIColorSelect || node is UIGameOverTips
                    || node is UIRefreshModeSelector || node is UIBrickTypeSelect)
                {
                    node.removeFromParent(true);
                }
            }
            UIItemLayer.isItemUsing = false;
            fx.scene.deselectBrick();
            fx.step(1.5);
            fx.scene.restartGame();
            fx.step(0.5);
        }

        private Scene scene
        {
            get { return fx.scene; }
        }

        /// <summary>
        /// This is the container of slot i (0 to 2), found by name. as gives null if the name is
        /// missing or belongs to another type.
        /// </summary>
        private JaltaBexContainer slot(int i)
        {
            return scene.getUIObjectByName("mode_" + i) as JaltaBexContainer;
        }

        private BrickMode piece(int i)
        {
            // A placed piece leaves its slot, so piece(i) is null until the slot refills; several
            // checks assert this.
            return slot(i).getChildByName("hex_" + i) as BrickMode;
        }

        private void setPiece(int i, int[] arr)
        {
            // null empties the slot. Otherwise initMode replaces the piece's 7-entry shape array.
            if (arr == null)
            {
                piece(i).removeFromParent(true);
            }
            else
            {
                piece(i).initMode(arr);
            }
        }

        private JaltaBexMatchObjectInfo cell(int ix, int iy)
        {
            // First throws if no cell has that ix and iy.
            return scene.matchInfoArr.First(c => c.ix == ix && c.iy == iy);
        }

        private Vector2 cellPos(JaltaBexMatchObjectInfo info)
        {
            // Cell positions are relative to the board, so boardPos is added to give scene
            // coordinates.
            return scene.boardPos + new Vector2(info.posX, info.posY);
        }

        // Fills a cell the way a placed piece does.
        private void fill(JaltaBexMatchObjectInfo info, int type)
        {
            info.type = type;
            var sprite = info.data as JaltaBexSprite;
            // type counts from 1, so type 1 is drawn in selectedColors[0].
            sprite.texture = JaltaBexGame.getResource("hex_" + scene.selectedColors[type - 1]);
            sprite.isVisible = true;
        }

        private int filled()
        {
            return scene.matchInfoArr.Count(c => c.type > 0);
        }

        // A tap on a node; panels open behind a one-second mask that takes touches, so the next
        // tap waits for it.
        private void tap(JaltaBexNode node)
        {
            fx.tap(node.getWorldPosition());
            fx.step(1.1);
        }

        private void waitFor(Func<bool> done)
        {
            // This allows up to 200 steps of 0.1 s, that is 20 game seconds, before the final
            // assert fails.
            for (int i = 0; i < 200 && !done(); i++)
            {
                fx.step(0.1);
            }
            Assert.True(done());
        }

        private T panel<T>() where T : JaltaBexNode
        {
            // Returns the newest panel of that type on the UI layer, or null when none is open.
            return scene.uiLayer.children.OfType<T>().LastOrDefault();
        }

        private JaltaBexNode child(JaltaBexContainer layer, string name)
        {
            return layer.getChildByName(name);
        }

        // Press on a slot, drag the piece (drawn 125 above the finger) and release over the cell.
        private void drag(int i, JaltaBexMatchObjectInfo target, Action whileOverTarget = null)
        {
            Vector2 from = slot(i).position;
            Vector2 to = cellPos(target) + new Vector2(0, 125);
            scene.updateTouchEvent("touch_began", from);
            fx.step(0.05);
            // Twelve evenly spaced moves, 0.05 s apart, give the scene a continuous drag.
            // whileOverTarget runs before the release, while the piece hovers over the cell.
            for (int k = 1; k <= 12; k++)
            {
                scene.updateTouchEvent("touch_move", Vector2.Lerp(from, to, k / 12f));
                fx.step(0.05);
            }
            if (whileOverTarget != null)
            {
                whileOverTarget();
            }
            scene.updateTouchEvent("touch_ended", to);
            fx.step(0.05);
        }

        /// <summary>
        /// one holds a single cell of type 1. line3 holds three cells of type 2 that land in a
        /// horizontal run, as the preview check shows.
        /// </summary>
        private static readonly int[] one = { 0, 0, 0, 1, 0, 0, 0 };
        private static readonly int[] line3 = { 0, 0, 2, 2, 2, 0, 0 };

        // Doubled-width hex coordinates: the column counts half cells, so neighbours differ by
        // (±2, 0) or (±1, ±1).
        private static int col2(JaltaBexMatchObjectInfo c)
        {
            // Rows 0 to 8 hold 5 to 9 cells, 61 in all, and subtracting rowLength - 1 centres each
            // row on 0. For example, ix 4 in row 4 gives 8 - 8 = 0, and ix 0 in row 0 gives 0 - 4
            // = -4.
            int[] rowLength = { 5, 6, 7, 8, 9, 8, 7, 6, 5 };
            return 2 * c.ix - (rowLength[c.iy] - 1);
        }

        private List<JaltaBexMatchObjectInfo> straightLine(JaltaBexMatchObjectInfo start, int dCol, int dRow)
        {
            var line = new List<JaltaBexMatchObjectInfo>();
            // Steps from start by (dCol, dRow) until no cell matches, so the list holds the whole
            // line from start to the board's edge.
            for (var c = start; c != null; c = scene.matchInfoArr.FirstOrDefault(n => n.iy == c.iy + dRow && col2(n) == col2(c) + dCol))
            {
                line.Add(c);
            }
            return line;
        }

        [Fact]
        public void StartShowsBoardScoreRewardsPiecesAndPlaysMusic()
        {
            Assert.Equal(61, scene.matchInfoArr.Count);
            Assert.NotNull(scene.getUIObjectByName("boardLayer"));
            Assert.Equal("0", scene.scoreLayer.scoreTxt.text);
            Assert.NotNull(scene.getUIObjectByName("dailyReward"));
            Assert.NotNull(scene.getUIObjectByName("videoReward"));
            for (int i = 0; i < 3; i++)
            {
                Assert.Contains(piece(i).modeArr, v => v > 0);
            }
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
        }

        [Fact]
        public void DraggedPieceShowsItsPreviewSnapsAndScores()
        {
            setPiece(0, line3);
            var centre = cell(4, 4);
            bool previewShown = false;
            // This is read just before the release: the three target cells are still empty but
            // their sprites already show.
            drag(0, centre, () => previewShown = new[] { cell(3, 4), cell(4, 4), cell(5, 4) }.All(c => c.type == 0 && (c.data as JaltaBexSprite).isVisible));

            Assert.True(previewShown);
            Assert.Equal(new[] { 2, 2, 2 }, new[] { cell(3, 4).type, cell(4, 4).type, cell(5, 4).type });
            Assert.Equal(3, filled());
            // Each placed cell is worth 10, so 3 × 10 = 30.
            Assert.Equal(30, scene.scoreForward);
            Assert.Null(piece(0));
            // The shown text reaches 30 only after some steps, so it is polled.
            waitFor(() => scene.scoreLayer.scoreTxt.text == "30");
        }

        [Fact]
        public void PieceThatDoesNotFitGoesBackToItsSlot()
        {
            setPiece(0, line3);
            fill(cell(4, 4), 1);
            // Centred on (3, 4), line3 needs (2, 4), (3, 4) and (4, 4). (4, 4) is taken, so
            // nothing is placed.
            drag(0, cell(3, 4));

            Assert.Equal(1, filled());
            Assert.Equal(0, scene.scoreForward);
            Assert.Equal(1f, piece(0).alpha);
        }

        [Fact]
        public void TapRotatesThePieceInTheChosenDirection()
        {
            var before = piece(1).modeArr;
            scene.isClockwise = false;
            fx.tap(slot(1).position);
            // A counter-clockwise turn followed by a clockwise one gives back the original array.
            Assert.Equal(BrickData.getInstance().rotateBrick(before, false), piece(1).modeArr);
            scene.isClockwise = true;
            fx.tap(slot(1).position);
            Assert.Equal(before, piece(1).modeArr);
        }

        [Fact]
        public void FullLineClearsWithItsScoreAndThePiecesRefill()
        {
            // Row 0 holds 5 cells. Four are filled here, and the single-cell piece completes the
            // row.
            var row = straightLine(cell(0, 0), 2, 0);
            foreach (var c in row.Take(4))
            {
                fill(c, 1);
            }
            setPiece(0, one);
            // With the other two slots empty, the drop uses up the last piece, and all three slots
            // are asserted full again afterwards.
            setPiece(1, null);
            setPiece(2, null);
            drag(0, row[4]);
            fx.step(3);

            Assert.Equal(0, filled());
            // 10 + 20 + 30 + 40 + 50, doubled for a line of one type.
            Assert.Equal(300, scene.scoreForward);
            for (int i = 0; i < 3; i++)
            {
                Assert.NotNull(piece(i));
            }
        }

        [Fact]
        public void LinesAreFoundInAllThreeDirectionsAndScored()
        {
            // The lines are row 4 (9 cells), the down-left edge from (0,0) (5 cells), the
            // down-right edge from (0,4) (5 cells) and a down-right line from (2,0) (7 cells).
            var lines = new[]
            {
                straightLine(cell(0, 4), 2, 0),
                straightLine(cell(0, 0), -1, 1),
                straightLine(cell(0, 4), 1, 1),
                straightLine(cell(2, 0), 1, 1),
            };
            for (int l = 0; l < lines.Length; l++)
            {
                int before = scene.scoreForward;
                for (int k = 0; k < lines[l].Count; k++)
                {
                    // Types alternate 1, 2, so no line is of a single type and no doubling
                    // applies. For example, row 4's 9 cells give 10 + 20 + … + 90 = 450.
                    fill(lines[l][k], 1 + k % 2);
                }
                scene.checkBrickPop(1, Vector2.Zero, 1);
                fx.step(3);
                // The k-th cell of a line is worth 10 * k.
                int n = lines[l].Count;
                Assert.Equal(10 * n * (n + 1) / 2, scene.scoreForward - before);
                Assert.Equal(0, filled());
            }

            // An unfinished line scores only the cells placed.
            foreach (var c in lines[1].Skip(1))
            {
                fill(c, 1);
            }
            int last = scene.scoreForward;
            scene.checkBrickPop(4, Vector2.Zero, 1);
            fx.step(3);
            Assert.Equal(40, scene.scoreForward - last);
            Assert.Equal(4, filled());
        }

        [Fact]
        public void GameIsOverWhenNoPieceFitsThenTipsThenPanel()
        {
            // Colour the board in three classes with no two neighbours alike; leave one class
            // empty, and one more cell for the single piece. Every line keeps a hole, and no
            // three empty cells are in a row.
            var extra = cell(4, 4);
            foreach (var c in scene.matchInfoArr)
            {
                // Class of a cell from its doubled column and row; col2 and iy always share
                // parity, so the halving is exact. The + 3 and the second % 3 keep negative values
                // in 0 to 2. For example, extra (4,4) gives col2 0, then (0 - 4) / 2 - 4 = -6,
                // which is class 0, so class 1 stays empty.
                int colour = (((col2(c) - c.iy) / 2 - c.iy) % 3 + 3) % 3;
                int extraColour = (((col2(extra) - extra.iy) / 2 - extra.iy) % 3 + 3) % 3;
                if (colour != (extraColour + 1) % 3 && c != extra)
                {
                    fill(c, 1);
                }
            }
            setPiece(0, one);
            setPiece(1, line3);
            setPiece(2, BrickData.getInstance().rotateBrick(line3, true));
            // Once the single cell takes extra, neither three-cell piece, straight or turned, fits
            // anywhere.
            drag(0, extra);

            Assert.True(scene.isGameOver);
            Assert.NotNull(panel<UIGameOverTips>());
            Assert.Null(panel<UIGameOver>());
            // The tips panel shows first. Over the next 6 s the game-over panel replaces it and
            // the score is submitted, and the stub prints that submission to the console output
            // collected here.
            string log = PlatformTests.capture(() => fx.step(6));
            Assert.Equal(UIType.GameOver, panel<UIGameOver>().uiType);
            Assert.True(scene.scoreForward > 0);
            Assert.Contains("[Play Games] score " + scene.scoreForward + " submitted to leaderboard sbs_", log);
        }

        [Fact]
        public void GameGoesOnWhileATurnOfAPieceStillFits()
        {
            // Only an upward pair of cells is left: the flat two-cell piece fits once turned.
            foreach (var c in scene.matchInfoArr)
            {
                if (c != cell(4, 4) && c != cell(3, 5))
                {
                    fill(c, 1);
                }
            }
            // These are two cells side by side. Only a turn lets them cover the diagonal pair
            // (4,4) and (3,5).
            setPiece(0, new[] { 0, 0, 0, 3, 3, 0, 0 });
            setPiece(1, null);
            setPiece(2, null);
            // remakeThreeMode reruns the fit check over the pieces left. Once (3,5) is filled, one
            // empty cell remains and the two-cell piece cannot fit.
            scene.remakeThreeMode();
            Assert.False(scene.isGameOver);

            fill(cell(3, 5), 1);
            scene.remakeThreeMode();
            Assert.True(scene.isGameOver);
        }

        [Fact]
        public void PauseOpensThePanelAndPlayResumes()
        {
            tap(scene.scoreLayer.listBtn);
            var pause = panel<UIGameOver>();
            Assert.Equal(UIType.Pause, pause.uiType);
            var before = piece(0).modeArr;
            // While the pause panel is open, a tap on a slot does not rotate its piece.
            fx.tap(slot(0).position);
            Assert.Equal(before, piece(0).modeArr);

            tap(child(pause, "icon_play"));
            fx.step(0.5);
            Assert.Null(panel<UIGameOver>());
            fx.tap(slot(0).position);
            Assert.NotEqual(before, piece(0).modeArr);
        }

        [Fact]
        public void RestartClearsTheBoardAndTheScore()
        {
            setPiece(0, line3);
            drag(0, cell(4, 4));
            Assert.Equal(30, scene.scoreForward);
            fx.step(2);

            tap(scene.scoreLayer.restartBtn);
            fx.step(0.5);

            Assert.Equal(0, filled());
            Assert.Equal(0, scene.scoreForward);
            Assert.Equal("0", scene.scoreLayer.scoreTxt.text);
            Assert.NotNull(piece(0));
        }

        [Fact]
        public void SoundButtonTurnsTheAudioOffAndOn()
        {
            tap(scene.scoreLayer.listBtn);
            var pause = panel<UIGameOver>();
            var sound = child(pause, "icon_sound_1") as JaltaBexButton;

            // The one button switches both the sound and the music.
            tap(sound);
            Assert.False(JaltaBexAudioManager.getInstance().isEnabled);
            Assert.False(JaltaBexAudioManager.getInstance().isMusicEnabled);
            Assert.Equal("icon_sound_2", sound.icon.name);

            tap(sound);
            Assert.True(JaltaBexAudioManager.getInstance().isEnabled);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
        }

        [Fact]
        public void SettingsChooseRotationSkinAndColourAndSaveThem()
        {
            tap(scene.scoreLayer.listBtn);
            tap(child(panel<UIGameOver>(), "icon_settings"));
            var settings = panel<UISettings>();
            fx.step(1);

            // The ring control means clockwise turns and the button control counter-clockwise
            // ones. The saved values are read only after confirming.
            tap(child(settings, "ring"));
            Assert.True(scene.isClockwise);
            tap(child(settings, "button"));
            Assert.False(scene.isClockwise);
            tap(child(settings, "s1_"));

            tap(child(settings, "hex_1"));
            var colours = panel<UIColorSelect>();
            fx.step(1);
            // Colour 32 is taken by another slot and can't be chosen; 7 can.
            tap(child(colours, "hex_32"));
            tap(child(colours, "hex_7"));
            tap(child(colours, "confirmBtn"));
            Assert.Null(panel<UIColorSelect>());
            // The pick goes into preSaveColors while selectedColors keeps 31. The list saved after
            // confirming the settings begins with 7, followed by 32 to 35.
            Assert.Equal(7, scene.preSaveColors[0]);
            Assert.Equal(31, scene.selectedColors[0]);

            tap(child(settings, "confirmBtn"));
            Assert.Null(panel<UISettings>());
            var data = JaltaBexGameData.current;
            Assert.Equal("button", data.getStrData("control"));
            Assert.Equal("s1_", data.getStrData("skin"));
            Assert.Equal(new[] { 7, 32, 33, 34, 35 }, data.getIntArrData("selectedColors"));
        }

        [Fact]
        public void ItemsRefreshRecolourAndBreakBlocksAndAreCounted()
        {
            var items = scene.scoreLayer.itemLayer;
            foreach (var name in new[] { "refresh", "penceil", "hammer" })
            {
                // Two of each item are set, so each use shows as a drop from 2 to 1.
                JaltaBexGameData.current.setGameData(name, 2);
            }
            fill(cell(0, 0), 1);
            fill(cell(1, 0), 2);

            // Refresh, bottom: three new pieces.
            var old = Enumerable.Range(0, 3).Select(piece).ToArray();
            tap(child(items, "refresh"));
            tap(child(panel<UIRefreshModeSelector>(), "bottom_block"));
            // None of the three new pieces is one of the old objects.
            Assert.All(Enumerable.Range(0, 3), i => Assert.DoesNotContain(piece(i), old));
            Assert.Equal(1, scene.getGameDataByKey("refresh"));
            Assert.Equal("1", (child(items, "refresh" + "Count") as JaltaBexText).text);

            // Pencil: the first filled cell takes the chosen type.
            tap(child(items, "penceil"));
            tap(child(panel<UIBrickTypeSelect>(), "3"));
            Assert.Equal(3, cell(0, 0).type);
            Assert.False(UIItemLayer.isItemUsing);

            // Hammer: a second tap on the chosen cell breaks it.
            tap(child(items, "hammer"));
            fx.tap(cellPos(cell(1, 0)));
            fx.tap(cellPos(cell(1, 0)));
            fx.step(1);
            Assert.Equal(0, cell(1, 0).type);
            // Breaking (1,0) leaves (0,0) with the type the pencil gave it.
            Assert.Equal(3, cell(0, 0).type);
            Assert.Equal(1, scene.getGameDataByKey("hammer"));
            Assert.False(UIItemLayer.isItemUsing);
        }

        private int itemTotal()
        {
            return scene.getGameDataByKey("refresh") + scene.getGameDataByKey("penceil") + scene.getGameDataByKey("hammer");
        }

        [Fact]
        public void DailyRewardCountsDownAndPaysOneItem()
        {
            var daily = scene.getUIObjectByName("dailyReward");
            int before = itemTotal();
            tap(daily);
            fx.step(2);
            // The countdown has not run out yet, so the tap pays nothing.
            Assert.Equal(before, itemTotal());

            // A 2 s countdown followed by 3 s of steps reaches zero and enables the reward.
            scene.rewardTimeCount = 2;
            fx.step(3);
            Assert.True(scene.isDailyRewardEnabled);
            tap(daily);
            waitFor(() => itemTotal() == before + 1);
            // After paying, the countdown starts again near rewardTime, allowing for up to 10 s
            // spent while waiting.
            Assert.InRange(scene.rewardTimeCount, scene.rewardTime - 10, scene.rewardTime);
            Assert.False(scene.isDailyRewardEnabled);
        }

        [Fact]
        public void VideoRewardLightsWhenLoadedAndPaysOneOrTwoItems()
        {
            scene.loadRewardAd();
            // The ad counts as loaded at once, which enables the video button.
            Assert.True(scene.isVideoRewardEnabled);
            int before = itemTotal();

            tap(scene.getUIObjectByName("videoReward"));
            // Items are counted only once no reward sprite is left on the UI layer.
            waitFor(() => scene.uiLayer.children.OfType<JaltaBexRewardSprite>().Count() == 0);

            Assert.InRange(itemTotal() - before, 1, 2);
            Assert.False(scene.isVideoRewardEnabled);
        }

        [Fact]
        public void LeavingSavesAndTheNextStartResumes()
        {
            setPiece(0, line3);
            drag(0, cell(4, 4));
            var board = scene.matchInfoArr.Select(c => c.type).ToArray();
            var pieces = Enumerable.Range(1, 2).Select(i => piece(i).modeArr).ToArray();
            fx.step(2);

            // Game1.OnDeactivated / OnExiting; a second leave with no play in between adds no
            // play time.
            fx.game.saveGameData();
            double played = scene.gameTime;
            fx.game.saveGameData();
            Assert.Equal(played, scene.gameTime);
            // A separate data object reads the save from the content folder, so the values come
            // back through storage and not from the scene in memory.
            var saved = new JaltaBexGameData();
            saved.setContentDirectory("Content/PopHexagon");
            saved.readCurGameData(fx.game);
            Assert.Equal(board, saved.getIntArrData("resume_data"));
            Assert.Equal(30, saved.getIntData("score"));

            // The next start builds the scene from the saved data, as PHGame.initGame does.
            fx.game.runGameScene(new Scene("Content/PopHexagon", "SquareFont", "en", null));
            fx.step(1);
            Assert.Equal(board, scene.matchInfoArr.Select(c => c.type).ToArray());
            // Slot 0 was used before the save, so it stays empty after resuming, while slots 1 and
            // 2 keep their shapes.
            Assert.Null(piece(0));
            Assert.Equal(pieces, Enumerable.Range(1, 2).Select(i => piece(i).modeArr).ToArray());
            Assert.Equal(30, scene.scoreForward);
        }
    }
}
