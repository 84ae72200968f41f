/*
 * Shows two players' money, income, current item and its cost on the HUD, along with a countdown,
 * end-of-match messages and spawned status panels. OnGUI polls the two MaingameController
 * references on every pass and rewrites the money and item text only when a cached value has
 * changed, but it rewrites the item cost every time. Other code drives the timer, the result
 * messages, the panel layout and the status panels through the public methods. Item icons, names
 * and descriptions sit in parallel arrays indexed by each player's current item type number.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaingameGUI : MonoBehaviour
{
	public Canvas statusPanelCanavs;
	public GameObject prefab_GUIStatusPanel;

	[Space(10)]
	public MaingameController player_1;
	public MaingameController player_2;

	[Space(10)]
	public Text text_p1_money;
	public Text text_p1_itemCost;
	public Image image_p1_itemIcon;
	public Text text_p1_itemName;
	public Text text_p1_itemInfo;
	/// <summary>
	/// A -1 cache value means nothing has been shown yet.
	/// </summary>
	int prev_p1_money = -1;
	int prev_p1_income = -1;
	int prev_p1_item = -1;

	[Space(10)]
	public Text text_p2_money;
	public Text text_p2_itemCost;
	public Image image_p2_itemIcon;
	public Text text_p2_itemName;
	public Text text_p2_itemInfo;
	int prev_p2_money = -1;
	int prev_p2_income = -1;
	int prev_p2_item = -1;

	[Space(10)]
	public Sprite[] itemIcon;

	/// <summary>
	/// Each item type number must be a valid index here, in itemInfo and in itemIcon, or the
	/// lookups in OnGUI throw. All three arrays must keep the same order.
	/// </summary>
	string[] itemName = new string[]{
		"志士の卵",
		"駄菓子",
		"スーパーなキノコ",
		"自動販売機",
		"メル〇リ出張店舗",
		"キャンプファイア",
		"伝説の剣",
		"火炎放射器",
		"集合",
		"坂本の卵",
		"西郷の卵",
	};

	string[] itemInfo = new string[]{
		"時は幕末　（時間が経つと志士が生まれる）",
		"ノスタルジー　（食料＋５０００）",
		"とてもスーパーなキノコ　（食料＋２５０００）",
		"幕末志士の主な収入源　（収入＋３）",
		"在庫の転売をがさくする　（収入＋１０）",
		"いつかはきっとこうなる　（炎の周囲の志士のライフを回復）",
		"「その新聞丸めた剣でですか？」　（攻撃力＋５０％）",
		"火が付いたらベランダへ　（このアイテムの向きへ攻撃）",
		"許されるのは前後５分まで　（全ての志士がこの場所に集まる）",
		"（時間が経つと坂本が生まれる）",
		"（時間が経つと西郷が生まれる）",
	};

	[HeaderAttribute("=== GUIPanel ===")]
	public RectTransform player1_Panel;
	public RectTransform player2_Panel;
	public RectTransform player1_money;
	public RectTransform player2_money;

	[HeaderAttribute("=== Timer ===")]
	public GameObject timerPanel;
	public Text text_timer;

	[HeaderAttribute("=== Win ===")]
	public Text text_p1_win;
	public Text text_p2_win;
	public Text text_drawGame;
	public Text text_lose;

	public enum WinTextType {
		PLAYER_1,
		PLAYER_2,
		DOROWU,
		PLAYER_TIMEOVER,
	};

	public enum PlayerPanelMode {
		SINGLE,
		MULTI,
		FREE,
	};

	// Start is called before the first frame update
	void Start()
	{
		// All result messages start hidden, so only ShowWinText can reveal one.
		text_p1_win.enabled = false;
		text_p2_win.enabled = false;
		text_drawGame.enabled = false;
		text_lose.enabled = false;
	}

	void OnGUI()
	{
		// Each panel is rewritten only when its cached values change. The caches start at -1, so
		// the first pass writes them.
		if (prev_p1_money != player_1.money || prev_p1_income != player_1.GetIncome()) {
			prev_p1_money = player_1.money;
			prev_p1_income = player_1.GetIncome();
			// For example, money 1200 and income 3 display as "1200 (+3)".
			text_p1_money.text = player_1.money.ToString() + " (+" + player_1.GetIncome().ToString() + ")";
		}
		if (prev_p1_item != player_1.currentItemTypeNumber) {
			prev_p1_item = player_1.currentItemTypeNumber;
			image_p1_itemIcon.sprite = itemIcon[player_1.currentItemTypeNumber];
			text_p1_itemName.text = itemName[player_1.currentItemTypeNumber];
			text_p1_itemInfo.text = itemInfo[player_1.currentItemTypeNumber];
		}
		if (prev_p2_money != player_2.money || prev_p2_income != player_2.GetIncome()) {
			prev_p2_money = player_2.money;
			prev_p2_income = player_2.GetIncome();
			text_p2_money.text = player_2.money.ToString() + " (+" + player_2.GetIncome().ToString() + ")";
		}
		if (prev_p2_item != player_2.currentItemTypeNumber) {
			prev_p2_item = player_2.currentItemTypeNumber;
			image_p2_itemIcon.sprite = itemIcon[player_2.currentItemTypeNumber];
			text_p2_itemName.text = itemName[player_2.currentItemTypeNumber];
			text_p2_itemInfo.text = itemInfo[player_2.currentItemTypeNumber];
		}
		// Unlike the blocks above, cost text has no cache and is rebuilt on every OnGUI call,
		// which Unity may make several times per frame.
		UpdateItemCostText(0);
		UpdateItemCostText(1);
	}

	public void UpdateItemCostText(int team)
	{
		// Team 0 maps to player_1 and team 1 to player_2. Any other value changes nothing.
		if(team == 0) {
			text_p1_itemCost.text = player_1.GetItemCost(player_1.currentItemTypeNumber).ToString();
		}
		if (team == 1) {
			text_p2_itemCost.text = player_2.GetItemCost(player_2.currentItemTypeNumber).ToString();
		}
	}

	public void ShowTimer(bool flag)
	{
		// Hides or shows the whole timer panel, not just its text.
		timerPanel.SetActive(flag);
	}

	public void UpdateTimer(int sec)
	{
		text_timer.text = sec.ToString();
	}

	/// <summary>
	/// PLAYER_1 and PLAYER_2 show a player's win, DOROWU a draw and PLAYER_TIMEOVER a loss. The
	/// messages are only switched on here and never switched off again.
	/// </summary>
	public void ShowWinText(WinTextType type)
	{
		if (type == WinTextType.PLAYER_1) {
			text_p1_win.enabled = true;
		}
		if (type == WinTextType.PLAYER_2) {
			text_p2_win.enabled = true;
		}
		if (type == WinTextType.DOROWU) {
			text_drawGame.enabled = true;
		}
		if (type == WinTextType.PLAYER_TIMEOVER) {
			text_lose.enabled = true;
		}
	}

	public void SetPlayerPanelMode(PlayerPanelMode mode)
	{
		// SINGLE and FREE give the same layout: player 2's panels are hidden and player 1's are
		// centred at x 0. MULTI shows both players and moves player 1 left to x -400. The money
		// row stays 100 units above the panel in every mode.
		if(mode == PlayerPanelMode.SINGLE) {
			player2_Panel.gameObject.SetActive(false);
			player2_money.gameObject.SetActive(false);
			player1_money.anchoredPosition = new Vector2(0, 180);
			player1_Panel.anchoredPosition = new Vector2(0, 80);
		} else if (mode == PlayerPanelMode.MULTI) {
			player2_Panel.gameObject.SetActive(true);
			player2_money.gameObject.SetActive(true);
			player1_money.anchoredPosition = new Vector2(-400, 180);
			player1_Panel.anchoredPosition = new Vector2(-400, 80);
		} else if (mode == PlayerPanelMode.FREE) {
			player2_Panel.gameObject.SetActive(false);
			player2_money.gameObject.SetActive(false);
			player1_money.anchoredPosition = new Vector2(0, 180);
			player1_Panel.anchoredPosition = new Vector2(0, 80);
		}
	}

	public void SetNewStatusPanel(RiumStatus status, float offsetY)
	{
		// Each call creates a new panel and keeps no reference to it.
		var obj = Instantiate(prefab_GUIStatusPanel);
		var comp = obj.GetComponent<GUIStatusPanel>();
		obj.transform.SetParent(statusPanelCanavs.transform);
		// The scale is reset after reparenting because SetParent keeps the world transform by
		// default, which can leave the panel scaled by the canvas.
		obj.transform.localScale = Vector3.one;
		// A prefab without GUIStatusPanel is still instantiated, but it is left unbound to any
		// status.
		if(comp) {
			comp.SetTargetStatus(status);
			comp.offsetY = offsetY;
		}
	}
}
