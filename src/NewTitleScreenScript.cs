/*
 * Runs the title screen. Awake shows the menu, hides the loading panel and hides the save-folder
 * button on Android and iOS. Start loads settings through SaveFileManager, and Update spins a
 * display object. The public methods start free mode for a stage, quit, open the save folder or
 * delete the save file.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class NewTitleScreenScript : MonoBehaviour
{
	public GameObject go_rotate;

	public GameObject go_menu;
	public GameObject go_loading;
	public GameObject go_openSaveFileDirectory;

	//=============================================================================
	public SaveFileManager saveFileManager;

	//=============================================================================
	void Awake ()
	{

		go_menu.SetActive (true);
		go_loading.SetActive (false);

		// 設定 - お掃除モードの保存ファイルを開くボタン
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			go_openSaveFileDirectory.SetActive (false);
		}
	}
	void Start ()
	{
		saveFileManager.LoadConfig_Title();
	}

	void OnGUI ()
	{
	}

	void Update ()
	{
		if (go_rotate) {
			// Turns the object -20 degrees per second about its local up axis, scaled by
			// Time.deltaTime so the speed does not depend on frame rate.
			go_rotate.transform.Rotate (Vector3.up, -20.0f * Time.deltaTime);
		}
	}

	//=============================================================================
	public void Start_FreeMode (int stageNum)
	{
		MaingameSound.Get ().PlaySE (MaingameSound.SEType.PLACE_ITEM);

		// The stage number goes into a static field on FreeModeManager, and static fields keep
		// their values across the LoadScene call below.
		FreeModeManager.stageNumber = stageNum;
		go_menu.SetActive (false);
		go_loading.SetActive (true);

		SceneManager.LoadScene ("NewFreeMode");
	}

	public void Quit_Application() {
		Application.Quit ();
	}

	public void OpenSaveFileDirectory() {

			OpenInFileBrowser.Open(Application.persistentDataPath);

	}


	public void DeleteSaveFile() {
		saveFileManager.DeleteSaveFile ();
	}
}
