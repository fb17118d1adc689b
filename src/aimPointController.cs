/*
 * A screen-space aim marker. Each frame it casts a ray from the main camera through its own screen
 * position and tints its Image by what the ray hits: green for an "animalsBody" collider, red for
 * an "animalsHead" collider, white otherwise. While fury mode is on, a body or head hit makes the
 * current hero throw a spear, unless the hero is already in the attack state. Any hit point is
 * passed to the hero as its aim target. The raycast uses this frame's unclamped position, and only
 * afterwards is the marker clamped to the screen rectangle recorded in Start.
 */
using UnityEngine;
using UnityEngine.UI;
public class aimPointController : MonoBehaviour
{

    /// <summary>
    /// Rebuilt every Update from the marker's screen position, so it never carries over between
    /// frames.
    /// </summary>
    Ray ray;                                   //射线变量

    bool isHit;                                //是否点击到物体

    //声明视口的边界
    Vector3 VIEW_PORT_LEFT_BOTTOM;
    /// <summary>
    /// These bounds are pixel coordinates read once in Start, so a later change in screen size does
    /// not move them.
    /// </summary>
    Vector3 VIEW_PORT_RIGHT_TOP;

    //声明处理后的坐标
    Vector3 clampPos;

    // Start is called before the first frame update
    void Start()
    {
        //把视口左下角的坐标设置为屏幕左下角的坐标
        VIEW_PORT_LEFT_BOTTOM = new Vector3(0, 0, 0);

        //把视口右上角的坐标设置为屏幕右上角的坐标
        VIEW_PORT_RIGHT_TOP = new Vector3(Screen.width, Screen.height, 0);

        //初始化处理后的坐标
        clampPos = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        //从相机发射射线
        ray = Camera.main.ScreenPointToRay(transform.position);

        // Shows only in the editor's Scene view. The ray direction is normalized, so the line is
        // 10 world units long.
        Debug.DrawRay(ray.origin, ray.direction * 10, Color.red);  //辅助线

        //射线击中物体的信息
        RaycastHit result;

        //从相机发射射线
        isHit = Physics.Raycast(ray, out result);

        // Resetting to white first means a miss, or a hit on any other tag, leaves the marker
        // white.
        GetComponent<Image>().color = Color.white;

        if (isHit)
        {
            if (result.collider.tag == "animalsBody")
            {
                GetComponent<Image>().color = Color.green;
                // Layer 0 is checked for the "attack" state so that auto-fire does not restart a
                // throw that is already playing.
                if (idleHeroGameManager.Instance.isFuryStart)
                {
                    if (!idleHeroGameManager.Instance.currHero.heroAnimatior.GetCurrentAnimatorStateInfo(0).IsName("attack"))  //休闲状态
                    {
                        idleHeroGameManager.Instance.currHero.shotSpear();
                    }
                }
            }
            else if (result.collider.tag == "animalsHead")
            {
                GetComponent<Image>().color = Color.red;
                if (idleHeroGameManager.Instance.isFuryStart)
                {
                    if (!idleHeroGameManager.Instance.currHero.heroAnimatior.GetCurrentAnimatorStateInfo(0).IsName("attack"))  //休闲状态
                    {
                        idleHeroGameManager.Instance.currHero.shotSpear();
                    }
                }
            }


            // This runs for any collider hit, not just animal tags, so the hero's target follows
            // whatever the ray touches.
            idleHeroGameManager.Instance.currHero.hitPointPos = result.point;
        }

        //限制瞄准点不超出屏幕范围
        clampPos.x = Mathf.Clamp(transform.position.x, VIEW_PORT_LEFT_BOTTOM.x, VIEW_PORT_RIGHT_TOP.x);
        // For example, on a 1080x1920 screen, x = 1200 becomes 1080 and y = -5 becomes 0. Because
        // clampPos.z is never set, the assigned z is always 0.
        clampPos.y = Mathf.Clamp(transform.position.y, VIEW_PORT_LEFT_BOTTOM.y, VIEW_PORT_RIGHT_TOP.y);

        //赋值给位置属性
        transform.position = clampPos;
    }
}
