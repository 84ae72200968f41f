/*
 * Places a cursor object where the mouse ray hits colliders, and orbits the camera around this
 * object while the right mouse button is held. Awake creates the cursor and picks a camera. Update
 * reads the mouse axes once per frame, moves the cursor through GetRaycastPosition, and uses the
 * axes for the orbit.
 */
using UnityEngine;

//■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■
// マウスでのモード決定入力、カメラ操作処理
public class MouseInputManager: MonoBehaviour
{
	[Header("=== Cursor ===")]
	public GameObject prefab_Cursor;
	private Vector3 _currentVelocity;
	private Vector3 _targetVelocity;
	public bool useGrid = false;
	public float gridSize = 1.0f; 

	//■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■
	[Header("=== Camera Control ===")]
	public Camera camera;
	public float sensitivityX = 20.0f;              // キャラクターの回転感度
    public float sensitivityY = 20.0f;
	public float minPitchAngle = -80.0f;         // 最小のピッチ角
	public float maxPitchAngle = 80.0f;
	public LayerMask hitLayerMask;
	RaycastHit _hit;
	GameObject _cursor;
	float _mx;
	float _my;

	//■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■
	void Awake () 
	{
		// The cursor is created once here, so prefab_Cursor must be assigned. The fallback to
		// Camera.main finds a camera only if one is tagged MainCamera.
		_cursor = Instantiate (prefab_Cursor);
		if (!camera) {
			camera = Camera.main;
		}
	}

	//■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■
	void Update () 
	{
		_mx  = Input.GetAxis ("Mouse X");
		_my = Input.GetAxis ("Mouse Y");
		_cursor.transform.position = GetRaycastPosition ();

		if (ConfigurableInput.GetKey ("CameraForward")) {
			Debug.Log ("CameraForward");
		}

		//■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■
		if (Input.GetKey (KeyCode.Mouse1)) {// このスクリプトを挿しているオブジェクトからカメラを回転
            // Yaw turns about the world up axis and pitch about the world right axis, both through
            // this object's position. LookAt then re-aims the camera at that pivot, so the camera
            // keeps its distance from this object.
            camera.transform.RotateAround(transform.position, Vector3.up, _mx * sensitivityX);
			camera.transform.RotateAround (transform.position, Vector3.right, _my * sensitivityY);
			camera.transform.LookAt (transform.position );

			Debug.Log ("camera.transform.rotation.eulerAngles.x : " + camera.transform.rotation.eulerAngles.x);
			// eulerAngles.x comes back in the range 0 to 360, and DeltaAngle folds it into -180 to
			// 180: 350 becomes -10, and 85 stays 85. Past a limit, only the rotation is rewritten
			// to the limit pitch, keeping yaw and roll; the position stays where the orbit put it.
			float pitch = Mathf.DeltaAngle (0.0f, camera.transform.rotation.eulerAngles.x);
			if (pitch >= maxPitchAngle) {
				camera.transform.rotation = Quaternion.Euler (maxPitchAngle,
					camera.transform.rotation.eulerAngles.y,
					camera.transform.rotation.eulerAngles.z);
			}
			if (pitch <= minPitchAngle) {
				camera.transform.rotation = Quaternion.Euler (minPitchAngle,
					camera.transform.rotation.eulerAngles.y,
					camera.transform.rotation.eulerAngles.z);
			}
		}
	}

	//----------------------------------------------------------------
	public Vector3 GetRaycastPosition () 
	{
		Ray ray = camera.ScreenPointToRay (Input.mousePosition);
		// Only layers in hitLayerMask are tested, at unlimited range. On a miss the raw mouse
		// position is returned, in screen pixels rather than world units.
		if (Physics.Raycast (ray, out _hit, Mathf.Infinity, hitLayerMask)) {
			return _hit.point;
		} else {
			return Input.mousePosition;

		}
	}
}
