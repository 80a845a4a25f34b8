/*
 * Runs one board of a tap-to-clear colour-group puzzle. It builds a grid of Block objects column
 * by column, finds same-coloured groups and clears the group the player taps. Large groups and
 * chosen boosters become items whose blasts and combos clear rows, columns, squares or whole
 * colours. Every removal goes through the same cycle: take blocks out of their column lists, tween
 * the rest down and left, then regroup. Regrouping also notices when the board is spent and routes
 * to stage clear or fail, or to the bonus count in the score modes. Taps are gated by isTouchable,
 * while score, level, target and item stock live in the shared GameData singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// OnBlockTouched and the OnClick handlers are the public entry points. Timing is driven by DOTween
/// delayed calls and tweens, plus one coroutine for the settle cycle.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check, so the most recently awoken GameManager is the one Instance
    /// returns.
    /// </summary>
    private static GameManager _instance;
    public static GameManager Instance => _instance;

    /// <summary>
    /// Resized in Start to leave room for a banner ad; RemoveBannerAds undoes this.
    /// </summary>
    public RectTransform uiParent;
    /// <summary>
    /// The banner height is converted into this rect's local space.
    /// </summary>
    public RectTransform adsPivot;
    public RectTransform adsBackground;
    public RectTransform uiPopup;
    public RectTransform board;

    public Image imgBackground;

    /// <summary>
    /// Board model: the outer index is the column (x) and the inner index the row counted from the
    /// bottom (y). Taking a block out of its column list moves every block above it down one index.
    /// Block.indexX/indexY record where each block is drawn, and MoveDownBlocks, PushLeftBlocks and
    /// ShuffleBlocks bring them back in line with the list position. Neighbour lookups read
    /// blocks[indexX][indexY], so they need the two to agree.
    /// </summary>
    private List<List<Block>> blocks = new List<List<Block>>();
    /// <summary>
    /// Same-coloured groups of plain blocks found by the last SortBlocksAsColorGroup; each inner
    /// list holds at least two blocks. A tap clears the group that contains the tapped block.
    /// </summary>
    private List<List<Block>> groupedBlocks = new List<List<Block>>();
    /// <summary>
    /// Blocks hit by item effects, gathered across chained PerformItem calls without duplicates.
    /// coSortAllBlocks takes them out of the board lists in one pass and then empties this list.
    /// </summary>
    private List<Block> itemAttackedBlocks = new List<Block>();
    /// <summary>
    /// Gate for OnBlockTouched. It is false while a clear, an item chain or a brush pick is
    /// running, and is set true again by SortBlocksAsColorGroup or by the cancel paths.
    /// </summary>
    private bool isTouchable;
    /// <summary>
    /// Set by the ColorBombRocket and ColorBombBomb combos so that the rockets and bombs they spawn
    /// do not start their own settle; coSortAllBlocks clears it.
    /// </summary>
    private bool isPerformColorBomb;

    public Text txtLevel;
    public Text txtTarget;
    public Text txtScore;
    public GameObject objScore;

    public Text txtBonus;
    public Text txtRemain;

    public GameObject objReplay;

    public GameObject objRocketHCount;
    public GameObject objRocketVCount;
    public GameObject objColorBombCount;
    public GameObject objBrushCount;
    public Text txtRocketHCount;
    public Text txtRocketVCount;
    public Text txtColorBombCount;
    public Text txtBrushCount;

    /// <summary>
    /// Highlights shown on the item button that is currently selected.
    /// </summary>
    public GameObject objRocketHSelect;
    public GameObject objRocketVSelect;
    public GameObject objColorBombSelect;
    public GameObject objBrushSelect;

    /// <summary>
    /// Booster chosen from the item bar, applied by the next block tap; None means a normal tap.
    /// </summary>
    private ItemType selectedItem;

    /// <summary>
    /// Brush picker that is open, if any, kept so DeselectAllItem can close it.
    /// </summary>
    private BrushPickerPopup brushPicker;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        // Each scene start resets score-mode progress to level 1, target 1000 and score 0.
        DGSingleton<GameData>.Instance.classicLevel = 1;
        DGSingleton<GameData>.Instance.targetScore = 1000;
        txtTarget.text = DGSingleton<GameData>.Instance.targetScore.ToString("N0", Define.numFormat);
        DGSingleton<GameData>.Instance.score = 0;
        RefreshItemCount();

        // The replay button is switched on here for Stage mode.
        if (DGSingleton<GameData>.Instance.gameMode == GameMode.Stage)
        {
            objReplay.SetActive(true);
        }

        NewGame();

        // With banner ads on, the UI and popup roots are lifted by the banner height. The height
        // in screen pixels, scaled by screenRate on Android, becomes a y in adsPivot's local
        // space. That y is the bottom offset of uiParent and uiPopup and the top offset of
        // adsBackground, so the ad background fills the strip below them.
        if (!DGSingleton<GameData>.Instance.IsAdsFree)
        {
            float height = DGSingleton<AdsManager>.Instance.GetBannerHeight();
            if (Application.platform == RuntimePlatform.Android)
                height *= DGSingleton<GameData>.Instance.screenRate;

            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(adsPivot, new Vector2(0, height), Camera.main, out localPoint);

            uiParent.offsetMin = new Vector2(0, localPoint.y);
            uiParent.offsetMax = new Vector2(0, 0);
            uiPopup.offsetMin = new Vector2(0, localPoint.y);
            uiPopup.offsetMax = new Vector2(0, 0);

            adsBackground.offsetMin = new Vector2(0, 0);
            adsBackground.offsetMax = new Vector2(0, localPoint.y);
        }
    }

    private void Update()
    {
        // Escape, which is also the Android back key in Unity, closes the top popup when one is
        // open and otherwise opens the exit prompt.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (DGPopup.GetPopupCount() > 0)
            {
                DGPopup.BackButtonPressed();
            }
            else
            {
                DGPopup.Create<ExitPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_EXIT, uiPopup);
            }
        }
    }

    /// <summary>
    /// Starts a fresh board without removing the old one, so callers clear the previous board
    /// first; GameClear does so before its ad callback reaches here. The score is not reset, so in
    /// the score modes each target is compared with a running total across levels.
    /// </summary>
    public void NewGame()
    {
        BuildGameBoard();
        SortBlocksAsColorGroup();
        isTouchable = true;

        // Counted for each board started through NewGame; OnClickReplay does not add to it.
        DGSingleton<GameData>.Instance.adPlayCount++;

        // Cross-fade: a copy of the current background fades out over one second and then destroys
        // itself. The real image is made transparent, given one of the first four sprites at
        // random (integer Random.Range excludes 4) and faded back in.
        GameObject objFadeBG = Instantiate(imgBackground.gameObject, imgBackground.transform.parent);
        Image imgFadeBG = objFadeBG.GetComponent<Image>();
        imgFadeBG.DOFade(0, 1f).OnComplete(() => Destroy(objFadeBG));
        imgBackground.color = new Color(1, 1, 1, 0);
        imgBackground.sprite = DGSingleton<SpritePool>.Instance.spBackgrounds[UnityEngine.Random.Range(0, 4)];
        imgBackground.DOFade(1, 1f);
    }

    /// <summary>
    /// Fills blocks column by column and logs the start event. In Stage mode colours come from the
    /// JSON asset Stages/stage_N; otherwise each cell gets a random colour from 1 to 5. A colour of
    /// 0 leaves the cell empty. Stored colours are 1-based, and Block.Build receives them minus
    /// one.
    /// </summary>
    private void BuildGameBoard()
    {
        if (DGSingleton<GameData>.Instance.gameMode == GameMode.Stage)
        {
            // For a stage number with no matching asset Resources.Load returns null, and reading
            // its text on the next line throws.
            TextAsset stageData = Resources.Load<TextAsset>(string.Format("Stages/stage_{0}", DGSingleton<GameData>.Instance.stage));
            DGSingleton<GameData>.Instance.stageData = JsonUtility.FromJson<Stage>(stageData.text);

            txtLevel.text = string.Format("Stage {0}", DGSingleton<GameData>.Instance.stage);
            txtTarget.text = "Remove All";
            objScore.SetActive(false);

            // The event is logged only when the analytics instance exists. The label pads the
            // number to five digits, so stage 12 is logged as Stage_00012.
            if (GoogleAnalyticsV4.getInstance() != null)
            {
                GoogleAnalyticsV4.getInstance().LogEvent(string.Format("Start_{0}", DGSingleton<GameData>.Instance.gameMode.ToString()), string.Format("Stage_{0:D5}", DGSingleton<GameData>.Instance.stage), "O_O", 1);
            }
        }
        else
        {
            txtLevel.text = string.Format("Level {0}", DGSingleton<GameData>.Instance.classicLevel);
            txtScore.text = DGSingleton<GameData>.Instance.score.ToString("N0", Define.numFormat);

            if (GoogleAnalyticsV4.getInstance() != null)
            {
                GoogleAnalyticsV4.getInstance().LogEvent(string.Format("Start_{0}", DGSingleton<GameData>.Instance.gameMode.ToString()), string.Format("Stage_{0:D5}", DGSingleton<GameData>.Instance.classicLevel), "O_O", 1);
            }
        }

        // Cells are 70 units square on a board whose lower-left corner is at (-350, -350), so a
        // block's centre is -315 + 70 * index; for x = 2, y = 0 that is (-175, -315). Each block
        // starts 1000 units higher and drops into place over 0.7 s, delayed by x * y * 0.01 s
        // (0.12 s at x = 3, y = 4). The bottom row and the left column therefore start at once.
        for (int x = 0; x < Define.BOARD_SIZE_X; x++)
        {
            List<Block> blockArray = new List<Block>();
            for (int y = 0; y < Define.BOARD_SIZE_Y; y++)
            {
                int blockColor = 0;
                if (DGSingleton<GameData>.Instance.gameMode == GameMode.Stage)
                {
                    // Stage data is a flat row-major array BOARD_SIZE_X cells wide, so cell (x, y)
                    // sits at y * BOARD_SIZE_X + x.
                    blockColor = DGSingleton<GameData>.Instance.stageData.Blocks[y * Define.BOARD_SIZE_X + x];
                }
                else
                {
                    // Integer Random.Range excludes its upper bound, so colours 1 to 5.
                    blockColor = UnityEngine.Random.Range(1, 6);
                }

                // An empty cell adds nothing to the column list, so a later block in the same
                // column takes the next list slot while keeping its grid y as indexY.
                if (blockColor > 0)
                {
                    GameObject objBlock = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_BLOCK, board);
                    objBlock.transform.localPosition = new Vector3(-350 + 35 + x * 70, -350 + 35 + y * 70 + 1000);
                    objBlock.transform.localScale = Vector3.one;
                    objBlock.transform.DOLocalMoveY(-350 + 35 + y * 70, 0.7f).SetDelay(x * y * 0.01f);

                    Block block = objBlock.GetComponent<Block>();
                    block.Build(blockColor - 1);
                    block.indexX = x;
                    block.indexY = y;
                    blockArray.Add(block);
                }
            }
            blocks.Add(blockArray);
            // One drop sound per column, starting at 0.7 s and each 0.1 s later than the last.
            DGSingleton<SFXManager>.Instance.PlayEffect("BLOCK_2", 0.7f + x * 0.1f);
        }
    }

    /// <summary>
    /// Destroys every block object and empties the board and group lists; itemAttackedBlocks is
    /// left as it is.
    /// </summary>
    private void RemoveGameBoard()
    {
        for (int i = 0; i < blocks.Count; i++)
        {
            for (int j = 0; j < blocks[i].Count; j++)
            {
                if (blocks[i][j].gameObject != null)
                    Destroy(blocks[i][j].gameObject);
            }
        }
        blocks.Clear();
        groupedBlocks.Clear();
    }

    private void SortAllBlocks(float delay)
    {
        // The settle cycle runs after delay seconds; see coSortAllBlocks.
        StartCoroutine(coSortAllBlocks(delay));
    }

    /// <summary>
    /// Settle cycle after an item blast. It waits for the blast animations, takes every attacked
    /// block out of its column and tweens the survivors down. After waiting for the longest drop it
    /// closes empty columns, then regroups. Regrouping comes last because it reads the final list
    /// positions and may end the board.
    /// </summary>
    private IEnumerator coSortAllBlocks(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Each attacked block is looked for column by column, and the search stops at the first
        // column that held it.
        for (int i = 0; i < itemAttackedBlocks.Count; i++)
        {
            for (int j = 0; j < blocks.Count; j++)
            {
                if (blocks[j].Contains(itemAttackedBlocks[i]))
                {
                    blocks[j].Remove(itemAttackedBlocks[i]);
                    break;
                }
            }
        }
        itemAttackedBlocks.Clear();

        // MoveDownBlocks returns the longest drop in seconds, which is the wait before columns
        // close up.
        float height = MoveDownBlocks(0);
        yield return new WaitForSeconds(height);

        if (PushLeftBlocks()) yield return new WaitForSeconds(0.2f);

        // Clearing the colour-bomb flag lets later item blasts schedule their own settle again.
        isPerformColorBomb = false;
        SortBlocksAsColorGroup();
    }

    /// <summary>
    /// End-of-board bonus for the score modes. Starting from 2000, each 0.25 s step removes one
    /// remaining block and subtracts i * 40 + 20, so after k removals the bonus is 2000 - 20 * k *
    /// k: 1820 after 3, 0 after 10. The final step either flies a positive bonus into the score and
    /// judges clear or fail, or, once the bonus is 0, clears what is left at once and judges a
    /// second later.
    /// </summary>
    private void CalcBonusScore(int blockCount)
    {
        txtBonus.rectTransform.anchoredPosition = new Vector2(0, 0);
        txtBonus.transform.localScale = Vector3.one;
        txtBonus.gameObject.SetActive(true);
        txtBonus.text = "BONUS 2 000";

        txtRemain.gameObject.SetActive(true);
        txtRemain.text = string.Format("{0} BLOCKS REMAINING", blockCount);

        int bonus = 2000;

        // Steps run for i = 0 .. min(10, blockCount) inclusive, and the last one is the judging
        // step. With 0 blocks left there is only that step, and the full 2000 is paid.
        for (int i = 0; i <= Mathf.Min(10, blockCount); i++)
        {
            // A copy of i for the closure. bonus is shared by all the closures, and its updates
            // rely on the steps running in the order of their rising delays, 0.5 + i * 0.25 s.
            int ii = i;

            // The trailing true is DOTween's ignoreTimeScale, so the steps run on real time
            // whatever the game's time scale is.
            DOVirtual.DelayedCall(0.5f + ii * 0.25f, () =>
            {
                if (ii == Mathf.Min(10, blockCount))
                {
                    if (bonus > 0)
                    {
                        txtBonus.transform.DOScale(0.3f, 0.7f).SetEase(Ease.InBack);

                        void AddBonusAndJudge()
                        {
                            // The display counts up from the old score while the stored score
                            // jumps at once, so the target check right after sees the new total.
                            DGSingleton<DGAnimation>.Instance.AnimateNumberUGUI(txtScore, DGSingleton<GameData>.Instance.score, DGSingleton<GameData>.Instance.score + bonus, 0.5f, 0, "N0");
                            DGSingleton<GameData>.Instance.score += bonus;

                            if (DGSingleton<GameData>.Instance.score >= DGSingleton<GameData>.Instance.targetScore)
                            {
                                GameClear();
                            }
                            else
                            {
                                GameFail();
                            }

                            txtBonus.gameObject.SetActive(false);
                            txtRemain.gameObject.SetActive(false);
                        }

                        // The score is added, and clear or fail decided, only when the bonus text
                        // has shrunk and finished flying to the score display.
                        txtBonus.transform.DOMoveY(objScore.transform.position.y, 0.7f).SetEase(Ease.InBack).OnComplete(() => AddBonusAndJudge());
                    }
                    else
                    {
                        txtBonus.gameObject.SetActive(false);
                        txtRemain.gameObject.SetActive(false);

                        // Reached only with a bonus of 0, meaning ten or more blocks were left.
                        // All remaining active blocks are matched and removed together, scanning
                        // from the rightmost column and from the top of each column.
                        for (int m = blocks.Count - 1; m >= 0; m--)
                        {
                            for (int n = blocks[m].Count - 1; n >= 0; n--)
                            {
                                if (blocks[m][n] != null && blocks[m][n].isActive)
                                {
                                    blocks[m][n].Matched(0, 0);
                                    blocks[m].RemoveAt(n);
                                }
                            }
                        }

                        void JudgeScore()
                        {
                            if (DGSingleton<GameData>.Instance.score >= DGSingleton<GameData>.Instance.targetScore)
                            {
                                GameClear();
                            }
                            else
                            {
                                GameFail();
                            }
                        }

                        // Judging waits one second after the mass clear.
                        DOVirtual.DelayedCall(1f, () => JudgeScore(), true);
                    }
                    return;
                }

                // A non-final step lowers the bonus, then removes the first active block found
                // from the top of the rightmost column that still has one. Columns are not
                // collapsed afterwards.
                bonus -= ii * 40 + 20;
                txtBonus.text = string.Format("BONUS {0}", bonus.ToString("N0", Define.numFormat));

                // removed breaks out of both loops, so each step takes one block.
                bool removed = false;
                for (int m = blocks.Count - 1; m >= 0; m--)
                {
                    for (int n = blocks[m].Count - 1; n >= 0; n--)
                    {
                        if (blocks[m][n] != null && blocks[m][n].isActive)
                        {
                            blocks[m][n].Matched(0, 0);
                            blocks[m].RemoveAt(n);
                            removed = true;
                            break;
                        }
                    }
                    if (removed)
                    {
                        break;
                    }
                }
            }, true);
        }
    }

    /// <summary>
    /// Ends a won board. The board is destroyed first; Stage mode then unlocks progress and may ask
    /// for a review, while the score modes raise the level and target and start the next board
    /// behind an interstitial ad.
    /// </summary>
    private void GameClear()
    {
        RemoveGameBoard();

        if (DGSingleton<GameData>.Instance.gameMode == GameMode.Stage)
        {
            // Rewards are given only when the cleared stage is at or past the player's furthest
            // stage and below STAGE_MAX. Replaying an earlier stage adds no chest and does not
            // move user.Stage.
            if (DGSingleton<GameData>.Instance.stage >= DGSingleton<GameData>.Instance.user.Stage &&
                DGSingleton<GameData>.Instance.stage < Define.STAGE_MAX)
            {
                DGSingleton<GameData>.Instance.user.Stage += 1;
                DGSingleton<GameCenterManager>.Instance.ReportLevelAchievement(DGSingleton<GameData>.Instance.stage);
                DGSingleton<GameData>.Instance.user.ChestCount += 1;
            }

            DGPopup.Create<ClearPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_CLEAR, uiPopup);
            // The in-game review popup opens when the stage is at or past the configured level and
            // the saved reviewed id differs from the configured id. Otherwise, on iPhone at or
            // past its own level with an OS version of 10.3 or later, the native review runs, with
            // or without the in-game popup first. The native branch stores its id right away so it
            // is not offered again for the same id; the first branch stores nothing here.
            if (DGSingleton<GameData>.Instance.stage >= DGSingleton<ConfigManager>.Instance.REVIEW_POPUP_LEVEL && PlayerPrefs.GetInt(Define.KEY_REVIEWED_ID, 0) != DGSingleton<ConfigManager>.Instance.REVIEW_POPUP_ID)
            {
                DOVirtual.DelayedCall(0.5f, () => ShowReviewPopup(false), true);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer && 
                DGSingleton<GameData>.Instance.stage >= DGSingleton<ConfigManager>.Instance.REVIEW_POPUP_IOS_NATIVE_LEVEL && PlayerPrefs.GetInt(Define.KEY_IOS_NATIVE_REVIEWED_ID, 0) != DGSingleton<ConfigManager>.Instance.REVIEW_POPUP_IOS_NATIVE_ID && float.Parse(DGSingleton<DGNative>.Instance.OSVersion) >= 10.3f)
            {
                if (DGSingleton<ConfigManager>.Instance.REVIEW_POPUP_IOS_NATIVE_WITH_UI)
                {
                    DOVirtual.DelayedCall(0.5f, () => ShowReviewPopup(true), true);
                }
                else
                {
                    DGSingleton<DGNative>.Instance.ShowNativeReview();
                }

                PlayerPrefs.SetInt(Define.KEY_IOS_NATIVE_REVIEWED_ID, DGSingleton<ConfigManager>.Instance.REVIEW_POPUP_IOS_NATIVE_ID);
            }

            if (GoogleAnalyticsV4.getInstance() != null)
            {
                GoogleAnalyticsV4.getInstance().LogEvent(string.Format("Clear_{0}", DGSingleton<GameData>.Instance.gameMode.ToString()), string.Format("Stage_{0:D5}", DGSingleton<GameData>.Instance.stage), "O_O", 1);
            }
        }
        else
        {
            // In the score modes the running score is kept, and the next target grows with the new
            // level L as 1000 + 250 * L * (L - 1). That gives 1500 for level 2, 2500 for level 3
            // and 4000 for level 4.
            DGSingleton<GameData>.Instance.lastClearScore = DGSingleton<GameData>.Instance.score;
            DGSingleton<GameData>.Instance.classicLevel++;
            int nextScore = 1000;
            for (int i = 1; i <= DGSingleton<GameData>.Instance.classicLevel; i++)
            {
                nextScore += (i - 1) * 500;
            }
            // The target text counts up after 0.5 s while the sequence below drops it to y -600 at
            // triple size, holds for a second, and returns it to y -40 at normal size.
            DGSingleton<DGAnimation>.Instance.AnimateNumberUGUI(txtTarget, DGSingleton<GameData>.Instance.targetScore, nextScore, 0.5f, 0.5f, "N0");
            DGSingleton<GameData>.Instance.targetScore = nextScore;

            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(txtTarget.rectTransform.DOAnchorPosY(-600, 0.5f)).Join(txtTarget.rectTransform.DOScale(3.0f, 0.35f));
            mySequence.AppendInterval(1f);
            mySequence.Append(txtTarget.rectTransform.DOAnchorPosY(-40, 0.5f)).Join(txtTarget.rectTransform.DOScale(1.0f, 0.35f));

            // The next board starts in the ad callback whatever the result. Only when isOk is true
            // does a roll of 0 to 29 out of 0 to 99 (30 in 100) open the ads-free offer.
            DGSingleton<AdsManager>.Instance.ShowInterstitialAds((bool isOk) =>
            {
                NewGame();

                if (isOk)
                {
                    int rate = UnityEngine.Random.Range(0, 100);
                    if (rate < 30)
                    {
                        DGPopup.Create<AdsPromoPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_ADS_FREE_SHOP, uiPopup);
                    }
                }
            });

            DGSingleton<DGAnalytics>.Instance.LogScore(DGSingleton<GameData>.Instance.score, DGSingleton<GameData>.Instance.gameMode);

            // The leaderboard is chosen by mode; other score modes report to none.
            if (DGSingleton<GameData>.Instance.gameMode == GameMode.Classic)
            {
                DGSingleton<GameCenterManager>.Instance.ReportLeaderboard(Define.LEADER_BOARD_CLASSIC, DGSingleton<GameData>.Instance.score);
            }
            else if (DGSingleton<GameData>.Instance.gameMode == GameMode.Item)
            {
                DGSingleton<GameCenterManager>.Instance.ReportLeaderboard(Define.LEADER_BOARD_ITEM, DGSingleton<GameData>.Instance.score);
            }

            if (GoogleAnalyticsV4.getInstance() != null)
            {
                GoogleAnalyticsV4.getInstance().LogEvent(string.Format("Clear_{0}", DGSingleton<GameData>.Instance.gameMode.ToString()), string.Format("Stage_{0:D5}", DGSingleton<GameData>.Instance.classicLevel), "O_O", 1);
            }
        }
    }

    /// <summary>
    /// Destroys the board, opens the fail popup and logs the failure under the stage number or the
    /// score-mode level.
    /// </summary>
    private void GameFail()
    {
        RemoveGameBoard();
        DGPopup.Create<FailPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_FAIL, uiPopup);

        if (DGSingleton<GameData>.Instance.gameMode == GameMode.Stage)
        {
            if (GoogleAnalyticsV4.getInstance() != null)
            {
                GoogleAnalyticsV4.getInstance().LogEvent(string.Format("Fail_{0}", DGSingleton<GameData>.Instance.gameMode.ToString()), string.Format("Stage_{0:D5}", DGSingleton<GameData>.Instance.stage), "O_O", 1);
            }
        }
        else
        {
            if (GoogleAnalyticsV4.getInstance() != null)
            {
                GoogleAnalyticsV4.getInstance().LogEvent(string.Format("Fail_{0}", DGSingleton<GameData>.Instance.gameMode.ToString()), string.Format("Stage_{0:D5}", DGSingleton<GameData>.Instance.classicLevel), "O_O", 1);
            }
        }
    }

    /// <summary>
    /// Moves each block whose recorded index differs from its list position to its new cell and
    /// updates the index. Each tween takes 0.1 s per cell of straight-line distance: a drop of 3
    /// rows takes 0.3 s, and a move from (4, 5) to (3, 2) about 0.32 s. Returns the longest tween
    /// so the caller can wait for the board to settle; delay only postpones the start of each
    /// tween.
    /// </summary>
    private float MoveDownBlocks(float delay)
    {
        float maxDelay = 0;

        for (int i = 0; i < blocks.Count; i++)
        {
            for (int j = 0; j < blocks[i].Count; j++)
            {
                Block block = blocks[i][j];
                if (block.indexX != i || block.indexY != j)
                {
                    float moveDelay = Vector2.Distance(new Vector2(block.indexX, block.indexY), new Vector2(i, j)) * 0.1f;
                    block.indexX = i;
                    block.indexY = j;
                    block.transform.DOLocalMove(new Vector3(-350 + 35 + i * 70, -350 + 35 + j * 70), moveDelay).SetEase(Ease.OutQuad).SetDelay(delay);
                    maxDelay = Mathf.Max(maxDelay, moveDelay);
                }
            }
        }
        return maxDelay;
    }

    /// <summary>
    /// Removes empty columns, walking from the right so RemoveAt never skips the column that slides
    /// into a freed slot. It then reindexes every block and slides it to its cell in 0.2 s. Returns
    /// true only when a column was removed.
    /// </summary>
    private bool PushLeftBlocks()
    {
        bool updated = false;

        for (int i = blocks.Count - 1; i >= 0; i--)
        {
            if (blocks[i].Count == 0)
            {
                blocks.RemoveAt(i);
                updated = true;
            }
        }

        if (updated)
        {
            for (int i = 0; i < blocks.Count; i++)
            {
                for (int j = 0; j < blocks[i].Count; j++)
                {
                    Block block = blocks[i][j];
                    block.indexX = i;
                    block.indexY = j;
                    block.transform.DOLocalMove(new Vector3(-350 + 35 + i * 70, -350 + 35 + j * 70), 0.2f);
                }
            }
        }

        return updated;
    }

    /// <summary>
    /// Rebuilds groupedBlocks from scratch, then decides the state of the board. Every isGrouped
    /// flag is reset first because GetAroundBlocks uses it as its visited mark, and item blocks
    /// never join a group. In Item mode a group of 5 gets a rocket hint, 6 to 8 a bomb hint and 9
    /// or more a colour bomb hint, matching what a tap on it would create.
    /// </summary>
    private void SortBlocksAsColorGroup()
    {
        groupedBlocks.Clear();
        for (int i = 0; i < blocks.Count; i++)
        {
            for (int j = 0; j < blocks[i].Count; j++)
            {
                blocks[i][j].isGrouped = false;
                if (DGSingleton<GameData>.Instance.gameMode == GameMode.Item)
                {
                    blocks[i][j].SetHint(ItemType.None);
                }
            }
        }

        // A start block is not marked itself; it is found again through a same-coloured neighbour.
        // A lone block therefore yields an empty list and no group, while a pair A, B yields [B,
        // A].
        for (int i = 0; i < blocks.Count; i++)
        {
            for (int j = 0; j < blocks[i].Count; j++)
            {
                Block block = blocks[i][j];
                if (!block.isGrouped && block.itemType == ItemType.None)
                {
                    List<Block> aroundBlocks = new List<Block>();
                    GetAroundBlocks(block, aroundBlocks);

                    if (aroundBlocks.Count > 0)
                    {
                        groupedBlocks.Add(aroundBlocks);
                    }
                }
            }
        }

        if (DGSingleton<GameData>.Instance.gameMode == GameMode.Item)
        {
            for (int i = 0; i < groupedBlocks.Count; i++)
            {
                if (groupedBlocks[i].Count >= 9)
                {
                    for (int j = 0; j < groupedBlocks[i].Count; j++)
                    {
                        groupedBlocks[i][j].SetHint(ItemType.ColorBomb);
                    }
                }
                else if (groupedBlocks[i].Count >= 6)
                {
                    for (int j = 0; j < groupedBlocks[i].Count; j++)
                    {
                        groupedBlocks[i][j].SetHint(ItemType.Bomb);
                    }
                }
                else if (groupedBlocks[i].Count >= 5)
                {
                    for (int j = 0; j < groupedBlocks[i].Count; j++)
                    {
                        groupedBlocks[i][j].SetHint(ItemType.RocketH);
                    }
                }
            }
        }

        // End-of-board rule: play continues while any group or any item block is left. Otherwise
        // Stage mode clears only with zero blocks left and fails with any, and the score modes
        // pass the count to CalcBonusScore. isTouchable stays false on these end paths.
        if (groupedBlocks.Count > 0)
        {
            isTouchable = true;
        }
        else
        {
            bool hasItem = false;
            for (int i = 0; i < blocks.Count; i++)
            {
                for (int j = 0; j < blocks[i].Count; j++)
                {
                    if (blocks[i][j].itemType != ItemType.None)
                    {
                        hasItem = true;
                        break;
                    }
                }
            }

            if (hasItem)
            {
                isTouchable = true;
            }
            else
            {
                int remains = 0;
                for (int i = 0; i < blocks.Count; i++)
                {
                    for (int j = 0; j < blocks[i].Count; j++)
                    {
                        remains++;
                    }
                }

                if (DGSingleton<GameData>.Instance.gameMode == GameMode.Stage)
                {
                    if (remains > 0)
                    {
                        GameFail();
                    }
                    else
                    {
                        GameClear();
                    }
                }
                else
                {
                    CalcBonusScore(remains);
                }
            }
        }
    }

    /// <summary>
    /// Depth-first flood fill over same-coloured plain blocks through the four neighbours at their
    /// list positions. Each new neighbour is marked isGrouped before the recursion, so no block is
    /// added twice and the recursion ends. A side neighbour exists only if that column is tall
    /// enough, and the upper one only if this block is below the top of its column.
    /// </summary>
    private void GetAroundBlocks(Block block, List<Block> listAround)
    {
        List<Block> foundItems = new List<Block>();
        if (block.indexX > 0 && blocks[block.indexX - 1].Count > block.indexY)
        {
            Block around = blocks[block.indexX - 1][block.indexY];
            if (!around.isGrouped && around.colorIndex == block.colorIndex && around.itemType == ItemType.None)
            {
                foundItems.Add(around);
                around.isGrouped = true;
            }
        }

        if (block.indexX < blocks.Count - 1 && blocks[block.indexX + 1].Count > block.indexY)
        {
            Block around = blocks[block.indexX + 1][block.indexY];
            if (!around.isGrouped && around.colorIndex == block.colorIndex && around.itemType == ItemType.None)
            {
                foundItems.Add(around);
                around.isGrouped = true;
            }
        }

        if (block.indexY > 0)
        {
            Block around = blocks[block.indexX][block.indexY - 1];
            if (!around.isGrouped && around.colorIndex == block.colorIndex && around.itemType == ItemType.None)
            {
                foundItems.Add(around);
                around.isGrouped = true;
            }
        }

        if (block.indexY < blocks[block.indexX].Count - 1 && blocks[block.indexX].Count > block.indexY + 1)
        {
            Block around = blocks[block.indexX][block.indexY + 1];
            if (!around.isGrouped && around.colorIndex == block.colorIndex && around.itemType == ItemType.None)
            {
                foundItems.Add(around);
                around.isGrouped = true;
            }
        }

        // The neighbours are added before recursing into them, so the list is built level by level
        // from each block outward.
        listAround.AddRange(foundItems);

        for (int i = 0; i < foundItems.Count; i++)
        {
            GetAroundBlocks(foundItems[i], listAround);
        }
    }

    /// <summary>
    /// The same four-neighbour walk, but it collects connected item blocks of any kind and uses
    /// membership in listAround as the visited mark, so each item is added once. The start block is
    /// not in the list at first and can be added back through a neighbour; this is why
    /// OnBlockTouched removes it afterwards.
    /// </summary>
    private void GetAroundItems(Block block, List<Block> listAround)
    {
        List<Block> foundItems = new List<Block>();
        if (block.indexX > 0 && blocks[block.indexX - 1].Count > block.indexY)
        {
            Block around = blocks[block.indexX - 1][block.indexY];
            if (around.itemType != ItemType.None && !listAround.Contains(around))
            {
                foundItems.Add(around);
            }
        }

        if (block.indexX < blocks.Count - 1 && blocks[block.indexX + 1].Count > block.indexY)
        {
            Block around = blocks[block.indexX + 1][block.indexY];
            if (around.itemType != ItemType.None && !listAround.Contains(around))
            {
                foundItems.Add(around);
            }
        }

        if (block.indexY > 0)
        {
            Block around = blocks[block.indexX][block.indexY - 1];
            if (around.itemType != ItemType.None && !listAround.Contains(around))
            {
                foundItems.Add(around);
            }
        }

        if (block.indexY < blocks[block.indexX].Count - 1 && blocks[block.indexX].Count > block.indexY + 1)
        {
            Block around = blocks[block.indexX][block.indexY + 1];
            if (around.itemType != ItemType.None && !listAround.Contains(around))
            {
                foundItems.Add(around);
            }
        }

        listAround.AddRange(foundItems);

        for (int i = 0; i < foundItems.Count; i++)
        {
            GetAroundItems(foundItems[i], listAround);
        }
    }

    /// <summary>
    /// Shuffles the order of blocks within each column, so column heights stay the same. It then
    /// reindexes them and moves each to its new cell over 0.3 s after a 0.8 s pause.
    /// </summary>
    private void ShuffleBlocks()
    {
        for (int i = 0; i < blocks.Count; i++)
        {
            DGMisc.Shuffle(blocks[i]);
        }

        for (int i = 0; i < blocks.Count; i++)
        {
            for (int j = 0; j < blocks[i].Count; j++)
            {
                Block block = blocks[i][j];
                block.indexX = i;
                block.indexY = j;
                block.transform.DOLocalMove(new Vector3(-350 + 35 + i * 70, -350 + 35 + j * 70), 0.3f).SetDelay(0.8f);
            }
        }
    }

    /// <summary>
    /// Handles a tap on a block. Taps are ignored while isTouchable is false, and an accepted tap
    /// clears it until the resulting work ends. A selected booster is handled first; after that a
    /// plain tap clears its group, and a tap on an item block fires it together with any connected
    /// items.
    /// </summary>
    public void OnBlockTouched(Block block)
    {
        if (isTouchable && block != null)
        {
            isTouchable = false;
            if (selectedItem != ItemType.None)
            {
                // The brush keeps the block shaking while the picker, placed 100 units above the
                // block, is open. Choosing a colour rebuilds the block, spends one brush and
                // regroups. Cancelling stops the shake and leaves the stock unchanged. Either way
                // the board takes taps again.
                if (selectedItem == ItemType.Brush)
                {
                    block.AnimateShakeLoop();

                    brushPicker = DGPopup.Create<BrushPickerPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_BRUSH_PICKER, uiPopup);
                    brushPicker.Init(block.colorIndex, block.transform.localPosition.y + 100,
                        delegate (int color)
                        {
                            block.AnimateStop();
                            block.Build(color);

                            GameObject objBrushEffect = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_EFFECT_BRUSH, board);
                            objBrushEffect.transform.localPosition = block.transform.localPosition;
                            Destroy(objBrushEffect, 2f);

                            DGSingleton<GameData>.Instance.user.BrushCount -= 1;
                            RefreshItemCount();

                            DeselectAllItem();
                            SortBlocksAsColorGroup();

                            isTouchable = true;

                            DGSingleton<SFXManager>.Instance.PlayEffect("BRUSH", 0);
                        },
                        delegate
                        {
                            block.AnimateStop();
                            DeselectAllItem();

                            isTouchable = true;
                        });

                    return;
                }
                else if (block.itemType == ItemType.None)
                {
                    if (selectedItem == ItemType.RocketH)
                    {
                        DGSingleton<GameData>.Instance.user.RocketHCount -= 1;
                    }
                    else if (selectedItem == ItemType.RocketV)
                    {
                        DGSingleton<GameData>.Instance.user.RocketVCount -= 1;
                    }
                    else if (selectedItem == ItemType.ColorBomb)
                    {
                        DGSingleton<GameData>.Instance.user.ColorBombCount -= 1;
                    }
                    block.SetItem(selectedItem);
                    RefreshItemCount();

                    DeselectAllItem();
                }
                else
                {
                    DeselectAllItem();
                    block.AnimateShakeOnce();
                    isTouchable = true;

                    return;
                }
                selectedItem = ItemType.None;
            }

            if (block.itemType == ItemType.None)
            {
                // Copies the tapped block's group; an empty result means the block has no
                // same-coloured neighbour.
                List<Block> foundBlocks = new List<Block>();
                for (int i = 0; i < groupedBlocks.Count; i++)
                {
                    if (groupedBlocks[i].Contains(block))
                    {
                        for (int j = 0; j < groupedBlocks[i].Count; j++)
                        {
                            foundBlocks.Add(groupedBlocks[i][j]);
                        }
                        break;
                    }
                }

                if (foundBlocks.Count > 0)
                {
                    // Item mode keeps the tapped block as the reward item and clears the rest.
                    // Nine or more blocks make a colour bomb, 6 to 8 a bomb, and exactly 5 a
                    // rocket of random direction. The count used for scoring drops by one.
                    if (DGSingleton<GameData>.Instance.gameMode == GameMode.Item)
                    {
                        if (foundBlocks.Count >= 9)
                        {
                            foundBlocks.Remove(block);
                            block.SetItem(ItemType.ColorBomb);
                        }
                        else if (foundBlocks.Count >= 6)
                        {
                            foundBlocks.Remove(block);
                            block.SetItem(ItemType.Bomb);
                        }
                        else if (foundBlocks.Count >= 5)
                        {
                            foundBlocks.Remove(block);

                            if (UnityEngine.Random.Range(0, 2) == 0)
                            {
                                block.SetItem(ItemType.RocketH);
                            }
                            else
                            {
                                block.SetItem(ItemType.RocketV);
                            }
                        }
                    }

                    // Each cleared block is worth 5 * n and the move 5 * n * n, for n blocks
                    // cleared. Four blocks give 20 each and 80 in all, and a 6-group in Item mode
                    // clears 5 and gives 125. Stage mode still adds to the stored score but does
                    // not animate it.
                    int score = 5 * foundBlocks.Count;
                    int scoreAll = score * foundBlocks.Count;

                    if (DGSingleton<GameData>.Instance.gameMode != GameMode.Stage)
                    {
                        DGSingleton<DGAnimation>.Instance.AnimateNumberUGUI(txtScore, DGSingleton<GameData>.Instance.score, DGSingleton<GameData>.Instance.score + scoreAll, 0.5f, 1, "N0");
                    }
                    DGSingleton<GameData>.Instance.score += scoreAll;

                    float maxDelay = 0;
                    // Blocks leave their column lists here, before the settle cycle, and fade out
                    // in a ripple. The delay is 0.0015 s per local unit from the tapped block, so
                    // an adjacent block 70 units away goes after 0.105 s. The settle starts 0.2 s
                    // after the last one.
                    for (int i = 0; i < foundBlocks.Count; i++)
                    {
                        for (int j = 0; j < blocks.Count; j++)
                        {
                            if (blocks[j].Contains(foundBlocks[i]))
                            {
                                blocks[j].Remove(foundBlocks[i]);
                                break;
                            }
                        }

                        float delay = Vector2.Distance(block.transform.localPosition, foundBlocks[i].transform.localPosition) * 0.0015f;
                        foundBlocks[i].Matched(delay, score);
                        maxDelay = Mathf.Max(maxDelay, delay);
                    }

                    SortAllBlocks(maxDelay + 0.2f);
                }
                else
                {
                    block.AnimateShakeOnce();
                    isTouchable = true;
                }
            }
            else
            {
                // Item tap: gathers the cluster of item blocks connected to this one, then picks a
                // combo type from the tapped item and the types of its neighbours.
                List<Block> listAroundItems = new List<Block>();
                ItemType combinedItemType = block.itemType;
                GetAroundItems(block, listAroundItems);
                listAroundItems.Remove(block);
                if (listAroundItems.Count > 0)
                {
                    List<ItemType> checkedItemTypes = new List<ItemType>();
                    for (int i = 0; i < listAroundItems.Count; i++)
                    {
                        // Only one neighbouring item of each type joins the combo. Its
                        // CombinedItem call is made once per type; the others stay on the board.
                        if (!checkedItemTypes.Contains(listAroundItems[i].itemType))
                        {
                            checkedItemTypes.Add(listAroundItems[i].itemType);
                            listAroundItems[i].CombinedItem(block);
                        }
                    }
                    // What remains are the neighbours whose isActive became false after
                    // CombinedItem, which are treated as merged. They are passed to PerformItem so
                    // they are scored and removed with the blast.
                    listAroundItems.RemoveAll(k => k.isActive);

                    // Combo table, checked in this order. Colour bomb with colour bomb gives
                    // ColorBombAll, with a rocket ColorBombRocket, with a bomb ColorBombBomb. A
                    // rocket with a colour bomb gives ColorBombRocket, with a bomb BombRocket,
                    // with a rocket RocketC. A bomb with a colour bomb gives ColorBombBomb, with a
                    // rocket BombRocket, with a bomb SuperBomb. With no connected items the tapped
                    // type fires alone.
                    if (block.itemType == ItemType.ColorBomb)
                    {
                        if (checkedItemTypes.Contains(ItemType.ColorBomb))
                        {
                            combinedItemType = ItemType.ColorBombAll;
                        }
                        else if (checkedItemTypes.Contains(ItemType.RocketH) || checkedItemTypes.Contains(ItemType.RocketV))
                        {
                            combinedItemType = ItemType.ColorBombRocket;
                        }
                        else if (checkedItemTypes.Contains(ItemType.Bomb))
                        {
                            combinedItemType = ItemType.ColorBombBomb;
                        }
                    }
                    else if (block.itemType == ItemType.RocketH)
                    {
                        if (checkedItemTypes.Contains(ItemType.ColorBomb))
                        {
                            combinedItemType = ItemType.ColorBombRocket;
                        }
                        else if (checkedItemTypes.Contains(ItemType.Bomb))
                        {
                            combinedItemType = ItemType.BombRocket;
                        }
                        else if (checkedItemTypes.Contains(ItemType.RocketH) || checkedItemTypes.Contains(ItemType.RocketV))
                        {
                            combinedItemType = ItemType.RocketC;
                        }
                    }
                    else if (block.itemType == ItemType.RocketV)
                    {
                        if (checkedItemTypes.Contains(ItemType.ColorBomb))
                        {
                            combinedItemType = ItemType.ColorBombRocket;
                        }
                        else if (checkedItemTypes.Contains(ItemType.Bomb))
                        {
                            combinedItemType = ItemType.BombRocket;
                        }
                        else if (checkedItemTypes.Contains(ItemType.RocketH) || checkedItemTypes.Contains(ItemType.RocketV))
                        {
                            combinedItemType = ItemType.RocketC;
                        }
                    }
                    else if (block.itemType == ItemType.Bomb)
                    {
                        if (checkedItemTypes.Contains(ItemType.ColorBomb))
                        {
                            combinedItemType = ItemType.ColorBombBomb;
                        }
                        else if (checkedItemTypes.Contains(ItemType.RocketH) || checkedItemTypes.Contains(ItemType.RocketV))
                        {
                            combinedItemType = ItemType.BombRocket;
                        }
                        else if (checkedItemTypes.Contains(ItemType.Bomb))
                        {
                            combinedItemType = ItemType.SuperBomb;
                        }
                    }
                }

                PerformItem(block, combinedItemType, listAroundItems, 0);
            }
        }
    }

    /// <summary>
    /// Runs one item effect after delay seconds. Plain blocks and the item itself are matched on a
    /// timer, while other item blocks in range go to delayedList and fire their own PerformItem
    /// when the blast reaches them. RocketH, RocketV, Bomb and ColorBomb also match blocks already
    /// marked isItemPerform directly. Each call scores its own hits and queues them in
    /// itemAttackedBlocks for the next settle. Chained calls get doNotSort for all but the last, so
    /// only the last link of a chain starts the settle.
    /// </summary>
    private void PerformItem(Block block, ItemType itemType, List<Block> aroundItems, float delay, bool doNotSort = false)
    {
        DOVirtual.DelayedCall(delay, () =>
        {
            float maxElapsedSec = 0;
            List<Block> itemList = new List<Block>();
            List<Block> delayedList = new List<Block>();
            // Sweeps the item's row across every column tall enough to reach it, from right to
            // left. A hit lands 0.001 s per local unit from the rocket plus 0.4 s, so a block
            // three cells (210 units) away goes at 0.61 s.
            if (itemType == ItemType.RocketH)
            {
                maxElapsedSec = 1;

                for (int x = blocks.Count - 1; x >= 0; x--)
                {
                    if (blocks[x].Count > block.indexY)
                    {
                        Block t = blocks[x][block.indexY];
                        if (!itemList.Contains(t) && t.isActive)
                        {
                            itemList.Add(t);
                            var elapsedSec = Vector2.Distance(block.transform.localPosition, t.transform.localPosition) * 0.001f + 0.4f;
                            if (t.itemType == ItemType.None || t.isItemPerform || t == block)
                            {
                                t.Matched(elapsedSec, 0);
                            }
                            else
                            {
                                delayedList.Add(t);
                                doNotSort = true;
                            }
                        }
                    }
                }

                for (int x = 0; x < delayedList.Count; x++)
                {
                    Block t = delayedList[x];
                    var elapsedSec = Vector2.Distance(block.transform.localPosition, t.transform.localPosition) * 0.001f + 0.4f;
                    // Chained items keep the timing they would have had as plain hits.
                    PerformItem(t, t.itemType, new List<Block>(), elapsedSec, x != delayedList.Count - 1);
                }

                block.HideItem(0);
                GameObject objRocketEffect = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_EFFECT_ROCKET_H, board);
                objRocketEffect.transform.localPosition = block.transform.localPosition;
                Destroy(objRocketEffect, 2.5f);

                DGSingleton<SFXManager>.Instance.PlayEffect("ROCKET_READY", 0);
                DGSingleton<SFXManager>.Instance.PlayEffect("ROCKET", 0.5f);
            }
            else if (itemType == ItemType.RocketV)
            {
                // Clears the item's whole column with the same distance timing as the horizontal
                // sweep.
                maxElapsedSec = 1;

                int column = block.indexX;
                for (int y = 0; y < blocks[column].Count; y++)
                {
                    Block t = blocks[column][y];
                    if (!itemList.Contains(t) && t.isActive)
                    {
                        itemList.Add(t);
                        var elapsedSec = Vector2.Distance(block.transform.localPosition, t.transform.localPosition) * 0.001f + 0.4f;
                        if (t.itemType == ItemType.None || t.isItemPerform || t == block)
                        {
                            t.Matched(elapsedSec, 0);
                        }
                        else
                        {
                            delayedList.Add(t);
                            doNotSort = true;
                        }
                    }
                }

                for (int x = 0; x < delayedList.Count; x++)
                {
                    Block t = delayedList[x];
                    var elapsedSec = Vector2.Distance(block.transform.localPosition, t.transform.localPosition) * 0.001f + 0.4f;
                    PerformItem(t, t.itemType, new List<Block>(), elapsedSec, x != delayedList.Count - 1);
                }

                block.HideItem(0);
                GameObject objRocketEffect = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_EFFECT_ROCKET_V, board);
                objRocketEffect.transform.localPosition = block.transform.localPosition;
                Destroy(objRocketEffect, 2.5f);

                DGSingleton<SFXManager>.Instance.PlayEffect("ROCKET_READY", 0);
                DGSingleton<SFXManager>.Instance.PlayEffect("ROCKET", 0.5f);
            }
            else if (itemType == ItemType.RocketC)
            {
                // Row and column together; itemList keeps the crossing cell from being hit twice.
                maxElapsedSec = 1;

                for (int x = blocks.Count - 1; x >= 0; x--)
                {
                    if (blocks[x].Count > block.indexY)
                    {
                        Block t = blocks[x][block.indexY];
                        if (!itemList.Contains(t) && t.isActive)
                        {
                            itemList.Add(t);
                            var elapsedSec = Vector2.Distance(block.transform.localPosition, t.transform.localPosition) * 0.001f + 0.4f;
                            if (t.itemType == ItemType.None || t == block)
                            {
                                t.Matched(elapsedSec, 0);
                            }
                            else
                            {
                                delayedList.Add(t);
                                doNotSort = true;
                            }
                        }
                    }
                }

                int column = block.indexX;
                for (int y = 0; y < blocks[column].Count; y++)
                {
                    Block t = blocks[column][y];
                    if (!itemList.Contains(t) && t.isActive)
                    {
                        itemList.Add(t);
                        var elapsedSec = Vector2.Distance(block.transform.localPosition, t.transform.localPosition) * 0.001f + 0.4f;
                        if (t.itemType == ItemType.None || t == block)
                        {
                            t.Matched(elapsedSec, 0);
                        }
                        else
                        {
                            delayedList.Add(t);
                            doNotSort = true;
                        }
                    }
                }

                for (int x = 0; x < delayedList.Count; x++)
                {
                    Block t = delayedList[x];
                    var elapsedSec = Vector2.Distance(block.transform.localPosition, t.transform.localPosition) * 0.001f + 0.4f;
                    PerformItem(t, t.itemType, new List<Block>(), elapsedSec, x != delayedList.Count - 1);
                }

                block.HideItem(0);
                GameObject objRocketEffect = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_EFFECT_ROCKET_C, board);
                objRocketEffect.transform.localPosition = block.transform.localPosition;
                Destroy(objRocketEffect, 2.5f);

                DGSingleton<SFXManager>.Instance.PlayEffect("ROCKET_READY", 0);
                DGSingleton<SFXManager>.Instance.PlayEffect("ROCKET", 0.5f);
            }
            else if (itemType == ItemType.BombRocket)
            {
                // Three full rows and three full columns centred on the item, with hits 0.5 s
                // later than a single rocket's (0.9 s plus distance).
                maxElapsedSec = 1.5f;

                for (int x = 0; x < blocks.Count; x++)
                {
                    for (int y = block.indexY - 1; y <= block.indexY + 1; y++)
                    {
                        if (y >= 0 && y < blocks[x].Count)
                        {
                            Block t = blocks[x][y];
                            if (!itemList.Contains(t) && t.isActive)
                            {
                                itemList.Add(t);
                                var elapsedSec = Vector2.Distance(block.transform.localPosition, t.transform.localPosition) * 0.001f + 0.9f;
                                if (t.itemType == ItemType.None || t == block)
                                {
                                    t.Matched(elapsedSec, 0);
                                }
                                else
                                {
                                    delayedList.Add(t);
                                    doNotSort = true;
                                }
                            }
                        }
                    }
                }

                for (int x = block.indexX - 1; x <= block.indexX + 1; x++)
                {
                    if (x >= 0 && x < blocks.Count)
                    {
                        for (int y = 0; y < blocks[x].Count; y++)
                        {
                            Block t = blocks[x][y];
                            if (!itemList.Contains(t) && t.isActive)
                            {
                                itemList.Add(t);
                                var elapsedSec = Vector2.Distance(block.transform.localPosition, t.transform.localPosition) * 0.001f + 0.9f;
                                if (t.itemType == ItemType.None || t == block)
                                {
                                    t.Matched(elapsedSec, 0);
                                }
                                else
                                {
                                    delayedList.Add(t);
                                    doNotSort = true;
                                }
                            }
                        }
                    }
                }

                for (int x = 0; x < delayedList.Count; x++)
                {
                    Block t = delayedList[x];
                    var elapsedSec = Vector2.Distance(block.transform.localPosition, t.transform.localPosition) * 0.001f + 0.9f;
                    PerformItem(t, t.itemType, new List<Block>(), elapsedSec, x != delayedList.Count - 1);
                }

                block.HideItem(0);
                GameObject objEffect = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_EFFECT_CROSS_BOMB, board);
                objEffect.transform.localPosition = block.transform.localPosition;
                Destroy(objEffect, 2.5f);

                DGSingleton<SFXManager>.Instance.PlayEffect("ROCKET_READY", 0.5f);
                DGSingleton<SFXManager>.Instance.PlayEffect("ROCKET", 1f);
            }
            else if (itemType == ItemType.Bomb)
            {
                // The 3 x 3 square around the item, clipped to existing columns and rows, with
                // every hit at a flat 0.6 s; chained items fire at the same moment.
                maxElapsedSec = 1.0f;

                float baseDelay = 0.6f;
                for (int x = block.indexX - 1; x <= block.indexX + 1; x++)
                {
                    if (x >= 0 && x < blocks.Count)
                    {
                        for (int y = block.indexY - 1; y <= block.indexY + 1; y++)
                        {
                            if (y >= 0 && y < blocks[x].Count)
                            {
                                Block t = blocks[x][y];
                                if (!itemList.Contains(t) && t.isActive)
                                {
                                    itemList.Add(t);
                                    if (t.itemType == ItemType.None || t.isItemPerform || t == block)
                                    {
                                        t.Matched(baseDelay, 0);
                                    }
                                    else
                                    {
                                        delayedList.Add(t);
                                        doNotSort = true;
                                    }
                                }
                            }
                        }
                    }
                }

                for (int x = 0; x < delayedList.Count; x++)
                {
                    Block t = delayedList[x];
                    PerformItem(t, t.itemType, new List<Block>(), baseDelay, x != delayedList.Count - 1);
                }

                block.HideItem(0);
                GameObject objEffect = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_EFFECT_BOMB, board);
                objEffect.transform.localPosition = block.transform.localPosition;
                Destroy(objEffect, 1.4f);

                DGSingleton<SFXManager>.Instance.PlayEffect("BOMB", 0.5f);
            }
            else if (itemType == ItemType.SuperBomb)
            {
                // The same as a bomb with a 5 x 5 square.
                maxElapsedSec = 1.5f;

                float baseDelay = 0.6f;
                for (int x = block.indexX - 2; x <= block.indexX + 2; x++)
                {
                    if (x >= 0 && x < blocks.Count)
                    {
                        for (int y = block.indexY - 2; y <= block.indexY + 2; y++)
                        {
                            if (y >= 0 && y < blocks[x].Count)
                            {
                                Block t = blocks[x][y];
                                if (!itemList.Contains(t) && t.isActive)
                                {
                                    itemList.Add(t);
                                    if (t.itemType == ItemType.None || t == block)
                                    {
                                        t.Matched(baseDelay, 0);
                                    }
                                    else
                                    {
                                        delayedList.Add(t);
                                        doNotSort = true;
                                    }
                                }
                            }
                        }
                    }
                }

                for (int x = 0; x < delayedList.Count; x++)
                {
                    Block t = delayedList[x];
                    PerformItem(t, t.itemType, new List<Block>(), baseDelay, x != delayedList.Count - 1);
                }

                block.HideItem(0);
                GameObject objEffect = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_EFFECT_SUPER_BOMB, board);
                objEffect.transform.localPosition = block.transform.localPosition;
                Destroy(objEffect, 1.4f);

                DGSingleton<SFXManager>.Instance.PlayEffect("BOMB", 0.5f);
            }
            else if (itemType == ItemType.ColorBomb)
            {
                // Takes every active block of the item's own colour and shuffles them so the hits
                // land in random order. Hit x is matched at 1.5 + 0.05 x s, after a beam that
                // leaves at 0.25 + 0.05 x s and shakes the target when it arrives. Items of that
                // colour fire once all beams are out. With 12 targets the effect lasts 1 + 0.6 +
                // 0.5 = 2.1 s, which becomes maxElapsedSec.
                float baseDelay = 1.0f;
                for (int x = 0; x < blocks.Count; x++)
                {
                    for (int y = 0; y < blocks[x].Count; y++)
                    {
                        if (blocks[x][y].colorIndex == block.colorIndex)
                        {
                            Block t = blocks[x][y];
                            if (!itemList.Contains(t) && t.isActive)
                            {
                                itemList.Add(t);
                            }
                        }
                    }
                }

                DGMisc.Shuffle(itemList);

                for (int x = 0; x < itemList.Count; x++)
                {
                    if (itemList[x].itemType == ItemType.None || itemList[x].isItemPerform || itemList[x] == block)
                    {
                        itemList[x].Matched(baseDelay + 0.05f * x + 0.5f, 0);
                    }
                    else
                    {
                        delayedList.Add(itemList[x]);
                        doNotSort = true;
                    }

                    if (itemList[x] != block)
                    {
                        Block hitBlock = itemList[x];
                        // The beam flies to the position the block has now, captured before the
                        // delayed call runs.
                        Vector3 targetPos = itemList[x].transform.localPosition;
                        DOVirtual.DelayedCall(0.25f + 0.05f * x, () =>
                        {
                            GameObject objBeam = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_TRAIL_BEAM, board);
                            objBeam.transform.localPosition = block.transform.localPosition;
                            objBeam.transform.DOLocalMove(targetPos, 0.3f).OnComplete(() => hitBlock.AnimateShakeLoop());

                            DGSingleton<SFXManager>.Instance.PlayEffect("FireWork", 0);
                        }, true);
                    }
                }

                DGMisc.Shuffle(delayedList);

                for (int x = 0; x < delayedList.Count; x++)
                {
                    Block t = delayedList[x];
                    PerformItem(t, t.itemType, new List<Block>(), baseDelay + 0.05f * itemList.Count, x != delayedList.Count - 1);
                }

                block.HideItem(0);
                block.Matched(0, 0);
                // The effect prefab is chosen by colour index, so PREFAB_EFFECT_COLOR_BOMB needs
                // an entry for each colour.
                GameObject objBomb = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_EFFECT_COLOR_BOMB[block.colorIndex], board);
                objBomb.transform.localPosition = block.transform.localPosition;
                Destroy(objBomb, 10f);

                Animator animBomb = objBomb.GetComponent<Animator>();
                if (animBomb != null)
                {
                    // The final animator state plays when the last beam has left.
                    DOVirtual.DelayedCall(baseDelay + 0.05f * itemList.Count, () => animBomb.Play("Item - MirrorBall Act 3"), true);
                }

                maxElapsedSec = baseDelay + 0.05f * itemList.Count + 0.5f;
                DGSingleton<SFXManager>.Instance.PlayEffect("HolyLight_1", 0);
            }
            else if (itemType == ItemType.ColorBombRocket)
            {
                // The flag keeps the spawned rockets from starting their own settle; this case
                // schedules the single settle itself.
                isPerformColorBomb = true;

                // The target colour is the tapped block's own, unless that block is not a colour
                // bomb; then the colour of the first merged colour bomb is used.
                int targetColor = block.colorIndex;
                if (block.itemType != ItemType.ColorBomb)
                {
                    for (int i = 0; i < aroundItems.Count; i++)
                    {
                        if (aroundItems[i].itemType == ItemType.ColorBomb)
                        {
                            targetColor = aroundItems[i].colorIndex;
                            break;
                        }
                    }
                }

                // Every other active block of that colour becomes a rocket. The source is left out
                // here and added to itemList afterwards, so it is still scored.
                List<Block> rockets = new List<Block>();
                for (int x = 0; x < blocks.Count; x++)
                {
                    for (int y = 0; y < blocks[x].Count; y++)
                    {
                        Block t = blocks[x][y];
                        if (t.colorIndex == targetColor && t != block)
                        {
                            if (!itemList.Contains(t) && t.isActive)
                            {
                                itemList.Add(t);

                                rockets.Add(t);
                            }
                        }
                    }
                }

                DGMisc.Shuffle(rockets);

                for (int i = 0; i < rockets.Count; i++)
                {
                    Block rocket = rockets[i];
                    if (rocket != null)
                    {
                        // The beam lands on the block that it turns into a rocket.
                        Vector3 targetPos = rocket.transform.localPosition;
                        // Beam i leaves at 0.25 + 0.05 i s. Half a second later its target becomes
                        // a random horizontal or vertical rocket, set to fire after a further 0.05
                        // * count + 0.5 s without a settle. isItemPerform is set right after
                        // scheduling, before that delayed call runs, so other rockets' sweeps
                        // match this block instead of chaining it.
                        DOVirtual.DelayedCall(0.25f + 0.05f * i, () =>
                        {
                            GameObject objBeam = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_TRAIL_BEAM, board);
                            objBeam.transform.localPosition = block.transform.localPosition;
                            objBeam.transform.DOLocalMove(targetPos, 0.3f).OnComplete(() => rocket.AnimateHitRocket());
                            DOVirtual.DelayedCall(0.5f, () =>
                            {
                                if (UnityEngine.Random.Range(0, 2) == 0)
                                {
                                    rocket.SetItem(ItemType.RocketH);
                                }
                                else
                                {
                                    rocket.SetItem(ItemType.RocketV);
                                }
                                PerformItem(rocket, rocket.itemType, new List<Block>(), 0.05f * rockets.Count + 0.5f, true);
                                rocket.isItemPerform = true;
                            }, true);

                            DGSingleton<SFXManager>.Instance.PlayEffect("FireWork", 0);
                        }, true);
                    }
                }

                block.HideItem(0);
                block.Matched(0, 0);
                itemList.Add(block);

                GameObject objBomb = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_EFFECT_COLOR_BOMB[targetColor], board);
                objBomb.transform.localPosition = block.transform.localPosition;
                Destroy(objBomb, 10f);

                Animator animBomb = objBomb.GetComponent<Animator>();
                if (animBomb != null)
                {
                    DOVirtual.DelayedCall(0.05f * itemList.Count + 2f, () => animBomb.Play("Item - MirrorBall Act 3"), true);
                }

                // The settle is scheduled 3 s plus 0.05 s per block after the combo starts, so 8
                // blocks give 3.4 s.
                maxElapsedSec = 0.05f * itemList.Count + 3f;
                SortAllBlocks(maxElapsedSec);

                DGSingleton<SFXManager>.Instance.PlayEffect("HolyLight_1", 0);
            }
            else if (itemType == ItemType.ColorBombBomb)
            {
                // Follows the same steps as ColorBombRocket, turning the targets into bombs
                // instead of rockets.
                isPerformColorBomb = true;

                int targetColor = block.colorIndex;
                if (block.itemType != ItemType.ColorBomb)
                {
                    for (int i = 0; i < aroundItems.Count; i++)
                    {
                        if (aroundItems[i].itemType == ItemType.ColorBomb)
                        {
                            targetColor = aroundItems[i].colorIndex;
                            break;
                        }
                    }
                }

                List<Block> bombs = new List<Block>();
                for (int x = 0; x < blocks.Count; x++)
                {
                    for (int y = 0; y < blocks[x].Count; y++)
                    {
                        if (blocks[x][y].colorIndex == targetColor && blocks[x][y] != block)
                        {
                            Block t = blocks[x][y];
                            if (!itemList.Contains(t) && t.isActive)
                            {
                                itemList.Add(t);

                                bombs.Add(t);
                            }
                        }
                    }
                }

                DGMisc.Shuffle(bombs);

                for (int i = 0; i < bombs.Count; i++)
                {
                    Block bomb = bombs[i];
                    if (bomb != null)
                    {
                        Vector3 targetPos = bomb.transform.localPosition;
                        DOVirtual.DelayedCall(0.25f + 0.05f * i, () =>
                        {
                            GameObject objBeam = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_TRAIL_BEAM, board);
                            objBeam.transform.localPosition = block.transform.localPosition;
                            objBeam.transform.DOLocalMove(targetPos, 0.3f).OnComplete(() => bomb.AnimateHitRocket());
                            DOVirtual.DelayedCall(0.5f, () =>
                            {
                                bomb.SetItem(ItemType.Bomb);
                                PerformItem(bomb, bomb.itemType, new List<Block>(), 0.05f * bombs.Count + 0.5f, true);
                                bomb.isItemPerform = true;
                            }, true);

                            DGSingleton<SFXManager>.Instance.PlayEffect("FireWork", 0);
                        }, true);
                    }
                }

                block.HideItem(0);
                block.Matched(0, 0);
                itemList.Add(block);

                GameObject objBomb = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_EFFECT_COLOR_BOMB[targetColor], board);
                objBomb.transform.localPosition = block.transform.localPosition;
                Destroy(objBomb, 10f);

                Animator animBomb = objBomb.GetComponent<Animator>();
                if (animBomb != null)
                {
                    DOVirtual.DelayedCall(0.05f * itemList.Count + 2f, () => animBomb.Play("Item - MirrorBall Act 3"), true);
                }

                maxElapsedSec = 0.05f * itemList.Count + 3f;
                SortAllBlocks(maxElapsedSec);

                DGSingleton<SFXManager>.Instance.PlayEffect("HolyLight_1", 0);
            }
            else if (itemType == ItemType.ColorBombAll)
            {
                // Hits every active block on the board, timed by distance as for rockets; a second
                // rainbow effect appears after 0.5 s.
                maxElapsedSec = 1;

                for (int x = 0; x < blocks.Count; x++)
                {
                    for (int y = 0; y < blocks[x].Count; y++)
                    {
                        Block t = blocks[x][y];
                        if (!itemList.Contains(t) && t.isActive)
                        {
                            itemList.Add(t);
                            var elapsedSec = Vector2.Distance(block.transform.localPosition, t.transform.localPosition) * 0.001f + 0.4f;
                            if (t.itemType == ItemType.None || t == block)
                            {
                                t.Matched(elapsedSec, 0);
                            }
                            else
                            {
                                delayedList.Add(t);
                                doNotSort = true;
                            }
                        }
                    }
                }

                for (int x = 0; x < delayedList.Count; x++)
                {
                    Block t = delayedList[x];
                    var elapsedSec = Vector2.Distance(block.transform.localPosition, t.transform.localPosition) * 0.001f + 0.4f;
                    PerformItem(t, t.itemType, new List<Block>(), elapsedSec, x != delayedList.Count - 1);
                }

                block.HideItem(0);
                GameObject objRocketEffect = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_ITEM_RAINBOW_BOMB, board);
                objRocketEffect.transform.localPosition = block.transform.localPosition;
                Destroy(objRocketEffect, 2.5f);

                DOVirtual.DelayedCall(0.5f, () =>
                {
                    GameObject objBomb = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_EFFECT_RAINBOW_BOMB, board);
                    objBomb.transform.localPosition = block.transform.localPosition;
                    Destroy(objBomb, 2.5f);
                }, true);

                DGSingleton<SFXManager>.Instance.PlayEffect("HolyLight_2", 0);
            }

            // Merged neighbours count as hits, so they are scored and removed in the settle.
            // Duplicates across chained calls are filtered out before queuing.
            itemList.AddRange(aroundItems);
            for (int i = 0; i < itemList.Count; i++)
            {
                if (!itemAttackedBlocks.Contains(itemList[i]))
                {
                    itemAttackedBlocks.Add(itemList[i]);
                }
            }

            // The same 5 * n per block and 5 * n * n total as a group clear, with the score
            // display held until the effect ends.
            int score = 5 * itemList.Count;
            int scoreAll = score * itemList.Count;

            if (DGSingleton<GameData>.Instance.gameMode != GameMode.Stage)
            {
                DGSingleton<DGAnimation>.Instance.AnimateNumberUGUI(txtScore, DGSingleton<GameData>.Instance.score, DGSingleton<GameData>.Instance.score + scoreAll, 0.5f, maxElapsedSec, "N0");
            }
            DGSingleton<GameData>.Instance.score += scoreAll;

            // Each hit block stores the per-block score.
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].score = score;
            }

            // The settle runs after maxElapsedSec unless another call owns it. The colour-bomb
            // combos schedule their own, a chained call leaves it to its last link, and a
            // colour-bomb combo may still be running.
            if (itemType != ItemType.ColorBombRocket && itemType != ItemType.ColorBombBomb && !doNotSort && !isPerformColorBomb)
                SortAllBlocks(maxElapsedSec);
        }, true);
    }

    public void OnClickColorChange()
    {

    }

    /// <summary>
    /// Rebuilds the board in place. Unlike NewGame it keeps the background and adds no ad play. In
    /// Stage mode the same stage file is loaded again.
    /// </summary>
    public void OnClickReplay()
    {
        RemoveGameBoard();
        BuildGameBoard();
        SortBlocksAsColorGroup();
    }

    public void OnClickHome()
    {
        // The main scene loads once the interstitial callback returns, whatever its result.
        DGSingleton<AdsManager>.Instance.ShowInterstitialAds((bool isOk) =>
        {
            DGSingleton<Indicator>.Instance.FadeScene(Define.SCENE_MAIN, 0);
        });
    }

    public void OnClickSetting()
    {
        DGPopup.Create<SettingPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_SETTING, uiPopup);
    }

    public void OnClickItemRocketH()
    {
        // Pressing the selected item again only deselects it.
        if (selectedItem == ItemType.RocketH)
        {
            DeselectAllItem();
            return;
        }
        DeselectAllItem();

        if (DGSingleton<GameData>.Instance.user.RocketHCount > 0)
        {
            selectedItem = ItemType.RocketH;
            objRocketHSelect.SetActive(true);
        }
        else
        {
            DGPopup.Create<BundleShop>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_BUNDLE_SHOP, uiPopup);
        }
    }

    public void OnClickItemRocketV()
    {
        if (selectedItem == ItemType.RocketV)
        {
            DeselectAllItem();
            return;
        }
        DeselectAllItem();

        if (DGSingleton<GameData>.Instance.user.RocketVCount > 0)
        {
            selectedItem = ItemType.RocketV;
            objRocketVSelect.SetActive(true);
        }
        else
        {
            DGPopup.Create<BundleShop>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_BUNDLE_SHOP, uiPopup);
        }
    }

    public void OnClickItemColorBomb()
    {
        if (selectedItem == ItemType.ColorBomb)
        {
            DeselectAllItem();
            return;
        }
        DeselectAllItem();

        if (DGSingleton<GameData>.Instance.user.ColorBombCount > 0)
        {
            selectedItem = ItemType.ColorBomb;
            objColorBombSelect.SetActive(true);
        }
        else
        {
            DGPopup.Create<BundleShop>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_BUNDLE_SHOP, uiPopup);
        }
    }

    public void OnClickItemBrush()
    {
        if (selectedItem == ItemType.Brush)
        {
            DeselectAllItem();
            return;
        }
        DeselectAllItem();

        if (DGSingleton<GameData>.Instance.user.BrushCount > 0)
        {
            selectedItem = ItemType.Brush;
            objBrushSelect.SetActive(true);
        }
        else
        {
            DGPopup.Create<BundleShop>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_BUNDLE_SHOP, uiPopup);
        }
    }

    /// <summary>
    /// Does nothing when no item is selected; otherwise it clears the selection and hides all four
    /// highlights.
    /// </summary>
    private void DeselectAllItem()
    {
        if (selectedItem != ItemType.None)
        {
            selectedItem = ItemType.None;
            objRocketHSelect.SetActive(false);
            objRocketVSelect.SetActive(false);
            objColorBombSelect.SetActive(false);
            objBrushSelect.SetActive(false);

            // The open brush picker is closed along with the deselect, so its callbacks cannot
            // apply a colour after the item was dropped, and the board takes taps again.
            if (brushPicker != null)
            {
                brushPicker.Close();
                isTouchable = true;
            }
        }
    }

    /// <summary>
    /// Count badges are shown only for items the player owns. With animate, each label counts over
    /// one second from the number it shows now to the stored count. That number is read with
    /// thousands separators allowed and taken as 0 if it does not parse. Without animate, the
    /// labels are set directly.
    /// </summary>
    public void RefreshItemCount(bool animate = false)
    {
        objRocketHCount.SetActive(DGSingleton<GameData>.Instance.user.RocketHCount > 0);
        objRocketVCount.SetActive(DGSingleton<GameData>.Instance.user.RocketVCount > 0);
        objColorBombCount.SetActive(DGSingleton<GameData>.Instance.user.ColorBombCount > 0);
        objBrushCount.SetActive(DGSingleton<GameData>.Instance.user.BrushCount > 0);

        if (animate)
        {
            int current = 0;
            int.TryParse(txtRocketHCount.text, System.Globalization.NumberStyles.AllowThousands, Define.numFormat, out current);
            if (txtRocketHCount != null) DGSingleton<DGAnimation>.Instance.AnimateNumberUGUI(txtRocketHCount, current, DGSingleton<GameData>.Instance.user.RocketHCount, 1f, 0f, "N0");
            current = 0;
            int.TryParse(txtRocketVCount.text, System.Globalization.NumberStyles.AllowThousands, Define.numFormat, out current);
            if (txtRocketVCount != null) DGSingleton<DGAnimation>.Instance.AnimateNumberUGUI(txtRocketVCount, current, DGSingleton<GameData>.Instance.user.RocketVCount, 1f, 0f, "N0");
            current = 0;
            int.TryParse(txtColorBombCount.text, System.Globalization.NumberStyles.AllowThousands, Define.numFormat, out current);
            if (txtColorBombCount != null) DGSingleton<DGAnimation>.Instance.AnimateNumberUGUI(txtColorBombCount, current, DGSingleton<GameData>.Instance.user.ColorBombCount, 1f, 0f, "N0");
            current = 0;
            int.TryParse(txtBrushCount.text, System.Globalization.NumberStyles.AllowThousands, Define.numFormat, out current);
            if (txtBrushCount != null) DGSingleton<DGAnimation>.Instance.AnimateNumberUGUI(txtBrushCount, current, DGSingleton<GameData>.Instance.user.BrushCount, 1f, 0f, "N0");
        }
        else
        {
            txtRocketHCount.text = DGSingleton<GameData>.Instance.user.RocketHCount.ToString();
            txtRocketVCount.text = DGSingleton<GameData>.Instance.user.RocketVCount.ToString();
            txtColorBombCount.text = DGSingleton<GameData>.Instance.user.ColorBombCount.ToString();
            txtBrushCount.text = DGSingleton<GameData>.Instance.user.BrushCount.ToString();
        }
    }

    /// <summary>
    /// The popup is told whether this is the native review path.
    /// </summary>
    public void ShowReviewPopup(bool isNative)
    {
        ReviewPopup reviewPopup = DGPopup.Create<ReviewPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_REVIEW, uiPopup);
        if (isNative)
        {
            reviewPopup.isNative = true;
        }
    }

    /// <summary>
    /// Returns the UI, popup and ad background offsets to zero, removing the banner space made in
    /// Start.
    /// </summary>
    public void RemoveBannerAds()
    {
        uiParent.offsetMin = new Vector2(0, 0);
        uiParent.offsetMax = new Vector2(0, 0);
        uiPopup.offsetMin = new Vector2(0, 0);
        uiPopup.offsetMax = new Vector2(0, 0);

        adsBackground.offsetMin = new Vector2(0, 0);
        adsBackground.offsetMax = new Vector2(0, 0);
    }
}
