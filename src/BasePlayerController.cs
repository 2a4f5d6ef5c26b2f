using UnityEngine;

/// <summary>
/// Base of the battle's player controllers. A controlled player turns its Node by touch or mouse
/// drags and by the gyroscope, and ActionHandler walks the root by the forward flag or the rocker
/// in the Node's yaw. Subclasses keep Update and FixedUpdate, so the look runs in LateUpdate.
/// </summary>
public class BasePlayerController : MonoBehaviour
{
    protected GameObject m_Node;    //视角节点

    public bool isInput;            //可移动
    public bool isRocker;           //摇杆控制
    public bool isSquat;            //蹲下

    public GameUnit.AnimationDelegate onPlayAnimation;

    private GameUnit m_Unit;
    private bool m_IsControl;
    private bool m_IsGyro;
    private bool m_IsForward;
    private bool m_IsRun;
    private Vector2 m_Move;
    private Vector2 m_Look;         //x俯仰 y偏航
    private Vector2 m_LookTarget;
    private Vector3 m_MousePos;

    public GameObject Node
    {
        get
        {
            return m_Node;
        }
    }

    public virtual void Init()
    {
        isInput = false;
        isRocker = false;
        isSquat = false;
        m_IsForward = false;
        m_IsRun = false;
        m_Move = Vector2.zero;
        m_Look = m_LookTarget = Vector2.zero;
    }

    public virtual void Init(bool control, NetMessage.PVP.Types.PlayerData player)
    {
        Init();
    }

    /// <summary>
    /// Only a controlled player reads the local input; the others are moved by sync.
    /// </summary>
    protected void InitController(bool control)
    {
        m_Unit = gameObject.GetComponent<GameUnit>();
        m_IsControl = control;
        m_MousePos = Input.mousePosition;
        if (control)
        {
            SetGyro(CommonData.IsGyro);
        }
    }

    public void MoveForward(bool isForward)
    {
        m_IsForward = isForward;
    }

    public void Move(float x, float y)
    {
        m_Move = new Vector2(x, y);
    }

    public void Squat(bool squat)
    {
        isSquat = squat;
        if (onPlayAnimation != null)
        {
            onPlayAnimation(squat ? GameUnit.AnimationType.Squat : GameUnit.AnimationType.Idle);
        }
    }

    public void SetGyro(bool isOn)
    {
        m_IsGyro = isOn;
        Input.gyro.enabled = isOn;
    }

    public virtual void SpecialAttack()
    {
    }

    public virtual void ReplaceClip()
    {
    }

    public virtual int GetBulletCount()
    {
        return 0;
    }

    public virtual void GameOver()
    {
        StopInput();
    }

    public virtual void Dispose()
    {
        StopInput();
        m_Node = null;
        m_Unit = null;
        onPlayAnimation = null;
    }

    private void StopInput()
    {
        isInput = false;
        m_IsControl = false;
        m_IsForward = false;
        m_Move = Vector2.zero;
        // Only the controlled player owns the gyroscope.
        if (m_IsGyro)
        {
            SetGyro(false);
        }
    }

    /// <summary>
    /// One physics step of walking: the forward flag walks straight ahead, else the rocker gives
    /// x to the side and y ahead. The step stays on the ground under the player and is not taken
    /// where there is none.
    /// </summary>
    protected void ActionHandler()
    {
        if (!isInput || m_Node == null)
        {
            return;
        }
        Vector2 move = m_IsForward ? new Vector2(0, 1) : (isRocker ? m_Move : Vector2.zero);
        bool isRun = move != Vector2.zero;
        if (isRun)
        {
            Vector3 forward = m_Node.transform.forward;
            Vector3 right = m_Node.transform.right;
            forward.y = right.y = 0;
            Vector3 dir = forward.normalized * move.y + right.normalized * move.x;
            if (dir.magnitude > 1)
            {
                dir = dir.normalized;
            }
            Vector3 pos = gameObject.transform.position + dir * m_Unit.moveSpeed * Time.fixedDeltaTime;
            Vector3 ground = GameUtils.GetSurfacePosition(pos, true);
            if (ground.y > -1000f)
            {
                gameObject.transform.position = ground;
            }
        }
        if (isRun != m_IsRun)
        {
            m_IsRun = isRun;
            if (onPlayAnimation != null)
            {
                onPlayAnimation(isRun ? GameUnit.AnimationType.Run : GameUnit.AnimationType.Idle);
            }
        }
    }

    /// <summary>
    /// A drag turns the view by as many degrees as the camera shows over that many pixels. The
    /// gyroscope's turn is added as it comes, and the view then moves the GyroOffset share of the
    /// way to it each frame, so a small offset smooths the hand's shake.
    /// </summary>
    void LateUpdate()
    {
        if (!m_IsControl || m_Node == null || !CommonData.isPlaying)
        {
            return;
        }
        Vector2 drag = Vector2.zero;
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Moved)
                {
                    drag += touch.deltaPosition;
                }
            }
        }
        else if (Input.GetMouseButton(0))
        {
            Vector3 delta = Input.mousePosition - m_MousePos;
            drag = new Vector2(delta.x, delta.y);
        }
        m_MousePos = Input.mousePosition;

        float rate = FrameworkManager<SceneManager>.Instance.sceneCamera.fieldOfView / Screen.height;
        m_LookTarget += new Vector2(-drag.y, drag.x) * rate;
        float offset = 1;
        if (m_IsGyro)
        {
            // Held sideways: the device's x axis points up and its y axis along the screen.
            Vector3 turn = Input.gyro.rotationRateUnbiased * Mathf.Rad2Deg * Time.deltaTime;
            m_LookTarget += new Vector2(turn.y, -turn.x);
            offset = CommonData.GyroOffset;
        }
        m_LookTarget.x = Mathf.Clamp(m_LookTarget.x, -80, 80);
        m_Look = Vector2.Lerp(m_Look, m_LookTarget, offset);
        m_Node.transform.localRotation = Quaternion.Euler(m_Look.x, m_Look.y, 0);
    }
}
