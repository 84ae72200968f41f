/*
 * Runs the title menu. Up and down keys move the highlighted mode with wrap-around, left and right
 * change the versus time limit, and a confirm key sets the static game mode and loads that mode's
 * scene. The time limit starts from MaingameManager's static setting and is written back only for
 * versus, so it outlasts the scene load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TitleScreenScript : MonoBehaviour
{
	private int selectModeNumber;
	public GameObject go_rotate;
	public Text[] text_mode;
	public int versusTime;

    // Start is called before the first frame update
    void Start()
    {
		versusTime = MaingameManager.config_versusTimeLimit;
		UpdateVersusText();
    }

	private void OnGUI()
	{
		// セレクトしているテキストを白くする
		for(int i=0; i<text_mode.Length; i++)
		{
			// OnGUI can run several times a frame; each pass leaves only the selected entry white.
			if(i == selectModeNumber)
			{
				text_mode[i].color = Color.white;
			}
			else
			{
				text_mode[i].color = Color.gray;
			}
		}
	}

	// Update is called once per frame
	void Update()
    {
		// ロゴを回転させる
		if(go_rotate)
		{
			go_rotate.transform.Rotate( Vector3.up, -20 * Time.deltaTime);
		}

		//上下
		if(Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.Keypad5))
		{
			selectModeNumber += 1;
			if(selectModeNumber >= text_mode.Length) {
				selectModeNumber = 0;
			}
		}
		if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.Keypad8))
		{
			selectModeNumber -= 1;
			if (selectModeNumber <= -1)
			{
				selectModeNumber = text_mode.Length-1;
			}
		}

		//左右
		if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.Keypad4))
		{
			versusTime -= 20;
			// Left lowers the limit by 20 down to a floor of 20 seconds, and right raises it by 20
			// up to 3600; for example 40 becomes 20, and 20 stays 20.
			if(versusTime <= 20) {
				versusTime = 20;
			}
			UpdateVersusText();
		}
		if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.Keypad6))
		{
			versusTime += 20;
			if(versusTime >= 3600) {
				versusTime = 3600;
			}
			UpdateVersusText();
		}

		// 決定
		if(Input.GetKeyDown(KeyCode.X) || Input.GetKeyDown(KeyCode.Z) || Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown(KeyCode.V) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
		{
			// Indexes 0 to 3 select the modes; versus reuses the SingleMode scene.
			if(selectModeNumber == 0) {
				MaingameManager.gameMode = MaingameManager.GameMode.SINGLE;
				SceneManager.LoadScene("SingleMode");
			}
			if(selectModeNumber == 1) {
				MaingameManager.gameMode = MaingameManager.GameMode.SINGLE_DEFEND;
				SceneManager.LoadScene("DefendMode");
			}
			if(selectModeNumber == 2) {
				MaingameManager.gameMode = MaingameManager.GameMode.FREE;
				SceneManager.LoadScene("FreeMode");
			}
			if (selectModeNumber == 3) {
				MaingameManager.gameMode = MaingameManager.GameMode.VERSUS;
				MaingameManager.config_versusTimeLimit = versusTime;
				SceneManager.LoadScene("SingleMode");
			}
		}
    }

	private void UpdateVersusText()
	{
		// Needs text_mode to hold at least four entries; the fourth shows the versus time.
		text_mode[3].text = "対戦　←制限時間 " + versusTime + " 秒→";
	}
}
