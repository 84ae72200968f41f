/*
 * Static helpers: step counters, an editor check, a pointer layer that treats the left mouse
 * button in the editor and touches on devices as one pointer, and a NavMesh path gizmo drawer.
 * Pointer_ProcessUpdate fills the public pointer_ fields from private readers that keep static
 * state between calls, such as the previous mouse position, the previous pinch distance and
 * whether the current press began over UI. Each read advances that state, so deltas are per call
 * and read as per-frame values only when it runs once a frame.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;

namespace M.Util
{
    /// <summary>
    /// Each call either reports that the limit is already reached or takes one step, never both,
    /// and a step can overshoot: value 9, max 10, count 5 returns false and leaves 14, and only the
    /// next call returns true.
    /// </summary>
    public class Count
    {
        public static bool CountUp(ref int value, int max, int count = 1)
        {
            if (value >= max)
            {
                return true;
            }
            value += count;
            return false;
        }

        public static bool CountUp(ref float value, float max, float count = 1f)
        {
            if (value >= max)
            {
                return true;
            }
            value += count;
            return false;
        }

        /// <summary>
        /// Same pattern toward zero: value 1 with count 3 returns false and leaves -2, and the next
        /// call returns true without changing it.
        /// </summary>
        public static bool CountDown(ref int value, int count = 1)
        {
            if (value <= 0)
            {
                return true;
            }
            value -= count;
            return false;
        }

        public static bool CountDown(ref float value, float count = 1f)
        {
            if (value <= 0f)
            {
                return true;
            }
            value -= count;
            return false;
        }
    }

    /// <summary>
    /// M.Utility
    /// 便利な関数を追加することができる
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// エディター上で起動しているかどうかを判別する
        /// </summary>
        public static bool App_IsEditor()
        {
            // True only in the Windows, macOS and Linux editors; the pointer helpers use it to
            // read the mouse instead of touches.
            return (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor
                    || Application.platform == RuntimePlatform.LinuxEditor);
        }
    }

    /// <summary>
	/// M.Mobile
	/// モバイルアプリで使える
	/// エディターでは「左クリック」を
	/// モバイルでは「指一本」を「タップ」に置き換える
    /// 
    /// タッチ強度：Input.touches[0].maximumPossiblePressure
	/// </summary>
	public class Mobile
    {
        // デバッグ用
        public static string m_debug_string;
        /// <summary>
        /// Written by _Pointer_IsOverGameObject; nothing in this class reads it back.
        /// </summary>
        public static bool m_debug_pointerIsOverGameObject;

        /// <summary>
        /// NONE is pinned to 99 so it stays apart from the phases numbered from 0; in the editor
        /// only BEGAN, MOVED, ENDED and NONE are produced.
        /// </summary>
        public enum PointerInfo
        {
            NONE = 99,      //	読み込みに失敗した時等使用
            BEGAN = 0,		//	Touch状態始め
			MOVED,			//	Touch状態動いている
			STATIONARY,		//	移動せず静止
			ENDED,			//	Touch状態終了
			CANCELED,		//	終了ではなく中断的にキャンセルされた場合
        }

        /// <summary>
        /// These fields change only inside Pointer_ProcessUpdate and otherwise keep the values from
        /// its last call.
        /// </summary>
        public static PointerInfo pointer_info = PointerInfo.NONE;              //	PointerInfoのステータス
        public static bool pointer_isOverGUI; //	PointerInfoがGUIの上にあるかどうか
        public static Vector3 pointer_screenPosition= new Vector3(); //	スクリーン上の座標を返却
        public static Vector3 pointer_drag;           //	移動差分を返却
        public static float pointer_pinch;            //	２点間の中心からの距離の変化量を返却

        /// <summary>
        /// ポインター情報を更新する
        /// </summary>
        public static void Pointer_ProcessUpdate()
        {
            // Order matters: _Pointer_GetInfo records whether a new press began over UI before
            // _Pointer_IsOverGameObject reads that flag in its default mode.
            pointer_info = _Pointer_GetInfo();
            pointer_isOverGUI = _Pointer_IsOverGameObject();
            pointer_screenPosition = _Pointer_GetScreenPosition();
            pointer_drag = _Pointer_GetDragDelta();
            pointer_pinch = _Pointer_GetPinchDelta();
        }

        /// <summary>
        /// スタートタッチ時からGUI上だったかどうかを返す
        /// 表示物を何もないところに設置した時等で使用する
        /// </summary>
        static bool _Pointer_IsOverGameObject(bool useStartPosIsOverGUI = true)
        {
            // By default the answer is the flag recorded when the current press began, so a drag
            // that starts over UI still counts as over UI after leaving it, and one that starts in
            // the scene never does.
            if (useStartPosIsOverGUI)
            {
                m_debug_pointerIsOverGameObject = m_GetInfo_startPosIsOverGUI;
                return m_GetInfo_startPosIsOverGUI;
            }

            // Live mode: any touch over UI answers true, otherwise the default pointer check
            // decides, which also covers the mouse.
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    if (EventSystem.current.IsPointerOverGameObject(Input.touches[i].fingerId))
                    {
                        m_debug_pointerIsOverGameObject = true;
                        return true;//タッチのみ
                    }
                }
            }
            m_debug_pointerIsOverGameObject = EventSystem.current.IsPointerOverGameObject();
            return EventSystem.current.IsPointerOverGameObject();//タッチかマウスのターゲット
        }

        /// <summary>
        /// Set only on BEGAN, so it keeps its value through the rest of the press and until the
        /// next press begins.
        /// </summary>
        static bool m_GetInfo_startPosIsOverGUI; //	「_Pointer_GetInfo」「_Pointer_IsOverGameObject」で使用
        static PointerInfo _Pointer_GetInfo()
        {
            if (Utility.App_IsEditor())
            {
                // The checks run in order, so the press frame reports BEGAN rather than MOVED, and
                // a held button reports MOVED even when the mouse is still.
                if (Input.GetMouseButtonDown(0)) //	0=Left,1=Right,2=Center
                {
                    //	開始時にGUI上や上に置いたオブジェクトかどうか保持する
                    m_GetInfo_startPosIsOverGUI = EventSystem.current.IsPointerOverGameObject();
                    return PointerInfo.BEGAN;
                }
                if (Input.GetMouseButton(0))
                {
                    return PointerInfo.MOVED;
                }
                if (Input.GetMouseButtonUp(0))
                {
                    return PointerInfo.ENDED;
                }
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    int num_of_fingers = Input.touchCount;
                    // The first touch always matches one of the five phases and returns, so other
                    // fingers never affect the result: finger 0 Stationary with finger 1 Began
                    // gives STATIONARY and leaves the start flag unchanged.
                    for (int i = 0; i < num_of_fingers; i++)
                    {
                        if (Input.touches[i].phase == TouchPhase.Began)
                        {
                            m_debug_string = "Began";
                            //	開始時にGUI上や上に置いたオブジェクトかどうか保持する
                            m_GetInfo_startPosIsOverGUI = EventSystem.current.IsPointerOverGameObject(Input.touches[i].fingerId);
                            return PointerInfo.BEGAN;
                        }
                        if (Input.touches[i].phase == TouchPhase.Moved)
                        {
                            m_debug_string = "Moved";
                            return PointerInfo.MOVED;
                        }
                        if (Input.touches[i].phase == TouchPhase.Stationary)
                        {
                            m_debug_string = "Stationary";
                            return PointerInfo.STATIONARY;
                        }
                        if (Input.touches[i].phase == TouchPhase.Ended)
                        {
                            m_debug_string = "Ended";
                            return PointerInfo.ENDED;
                        }
                        if (Input.touches[i].phase == TouchPhase.Canceled)
                        {
                            m_debug_string = "Canceled";
                            return PointerInfo.CANCELED;
                        }
                    }
                }
            }
            return PointerInfo.NONE;
        }

        /// <summary>
        /// スクリーン上のポインター座標を返す
        /// エディターでは「マウス座標」
        /// モバイルでは「タッチ座標」
        /// </summary>
        static Vector3 m_touchPosition = new Vector3();
        /// <summary>
        /// Editor returns the raw mouse position; on devices the loop returns on its first pass,
        /// giving the first touch's x and y with z at 0, or zero when there is no touch.
        /// </summary>
        public static Vector3 _Pointer_GetScreenPosition()
        {
            if (Utility.App_IsEditor())
            {
                return Input.mousePosition;
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        Touch t = Input.GetTouch(i);
                        m_touchPosition.x = t.position.x;
                        m_touchPosition.y = t.position.y;
                        return m_touchPosition;
                    }
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// ポインター座標から前フレームからの移動差分を返す
        /// </summary>
        static Vector3 m_GetDragDelta_mousePrevPosition; //	「_Pointer_GetDragDelta」「_Pointer_GetDragDeltaIsNotOverGUIOnly」で使用
        /// <summary>
        /// In the editor the previous position is stored on every call, even when the delta is
        /// dropped, so a press yields only movement since the last call, e.g. (100,50) then
        /// (130,50) while held gives (30,0,0). Deltas are dropped with no button state or while
        /// LeftAlt is held, which the pinch reader uses instead.
        /// </summary>
        static Vector3 _Pointer_GetDragDelta()
        {
            if (Utility.App_IsEditor())
            {
                Vector3 delta = Input.mousePosition - m_GetDragDelta_mousePrevPosition;
                m_GetDragDelta_mousePrevPosition = Input.mousePosition;
                if (_Pointer_GetInfo() != PointerInfo.NONE && !Input.GetKey(KeyCode.LeftAlt))
                {
                    return delta;
                }
            }
            else
            {
                // Only a single finger drags; with two or more touches this returns zero and the
                // pinch reader applies.
                if (Input.touchCount == 1)
                {
                    return Input.GetTouch(0).deltaPosition;
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// ポインター座標から前フレームからの移動差分を返す
        /// GUIの上をポイントした場合は0を返す
        /// </summary>
        static Vector3 _Pointer_GetDragDeltaIsNotOverGUIOnly()
        {
            // Resetting the stored position while over UI keeps the first delta after leaving UI
            // small instead of spanning the whole movement over UI.
            if (_Pointer_IsOverGameObject()) //	GUIの上であれば
            {
                //	初期化
                m_GetDragDelta_mousePrevPosition = Input.mousePosition;
                return Vector3.zero;
            }

            if (Utility.App_IsEditor())
            {
                Vector3 delta = Input.mousePosition - m_GetDragDelta_mousePrevPosition;
                m_GetDragDelta_mousePrevPosition = Input.mousePosition;
                if (_Pointer_GetInfo() != PointerInfo.NONE && !Input.GetKey(KeyCode.LeftAlt))
                {
                    return delta;
                }
            }
            else
            {
                if (Input.touchCount == 1)
                {
                    return Input.GetTouch(0).deltaPosition;
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// スクリーン画面の中心と指した点の距離の差分を返す
        /// とりあえず３次元情報のみ実装
        /// </summary>
        static float m_GetPinchDelta_prevDistance;
        static bool m_GetPinchDelta_began;
        /// <summary>
        /// Returns the change since the previous call in the distance between two points: in the
        /// editor the screen centre and the mouse while the left button and LeftAlt are held, on
        /// devices the first two touches. A gesture's first frame returns 0 to seed the stored
        /// distance, and any frame without a gesture resets it.
        /// </summary>
        static float _Pointer_GetPinchDelta()
        {
            //	距離を見る点２つを格納
            bool use = false;
            Vector3 positionA = Vector3.zero;
            Vector3 positionB = Vector3.zero;

            if (Utility.App_IsEditor())
            {
                // エディター上だったら
                if (Input.GetMouseButton(0))
                {
                    if (Input.GetKey(KeyCode.LeftAlt))
                    {
                        use = true;
                        positionA = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, Input.mousePosition.z);
                        positionB = Input.mousePosition;
                    }
                }
            }
            else
            {
                // モバイルだったら
                if (Input.touchCount >= 2)
                {
                    use = true;
                    positionA = Input.GetTouch(0).position;
                    positionB = Input.GetTouch(1).position;
                }
            }

            // 計算を行う
            if (use)
            {
                // Vector2.Distance drops z. E.g. centre (400,300) and mouse (500,300) give 100; if
                // the next frame gives 120 the result is 20, positive when spreading and negative
                // when closing.
                float dis = Vector2.Distance(positionA, positionB);
                float deltaDis = dis - m_GetPinchDelta_prevDistance;
                m_GetPinchDelta_prevDistance = dis;
                if (!m_GetPinchDelta_began)
                {
                    m_GetPinchDelta_began = true;
                    return 0f;
                }
                else
                {
                    return deltaDis;
                }
            }
            else
            {
                m_GetPinchDelta_prevDistance = 0;
                m_GetPinchDelta_began = false;
            }
            return 0f;
        }
    }

    /// <summary>
	/// M.Nav
	/// ナビメッシュの便利スクリプト集
	/// </summary>
	public class Nav
    {
        /// <summary>
        /// Joins consecutive corners with lines raised by offsetY so they show above the surface;
        /// fewer than two corners draw nothing, and Gizmos calls only draw from gizmo callbacks
        /// such as OnDrawGizmos.
        /// </summary>
        public static void DrawPath(NavMeshPath navMeshPath, float offsetY = 1f)
        {
            Vector3 addY = new Vector3(0f, offsetY, 0f);

            // Gizmos.color stays set after this returns, so later gizmo drawing inherits the
            // status colour.
            switch (navMeshPath.status)// フラグによって色を変えて表示
			{
				case NavMeshPathStatus.PathComplete://開店からゴールまで線が繋がっていたら
					Gizmos.color = Color.green;
                    break;
				case NavMeshPathStatus.PathInvalid://開店からゴールまで線が繋がっていなかったら
					Gizmos.color = Color.red;
                    break;
				case NavMeshPathStatus.PathPartial://一部だけ
					Gizmos.color = Color.yellow;
                    break;
            }

			// 繋がった線を描画
			for (int i = 0; i < navMeshPath.corners.Length-1; i++)
            {
                Gizmos.DrawLine(navMeshPath.corners[i] + addY, navMeshPath.corners[i + 1] + addY);
            }
        }
    }
}
