/*
 * Shows a floating status panel over one RiumStatus target and keeps it in sync with that target.
 * Update turns the panel to match the camera and fades the life bar from red back to its original
 * colour. OnGUI moves the panel over the target, rewrites text only when a value has changed, sets
 * the bar fill amounts and hides any element the target does not show. OnGUI also starts the red
 * flash whenever life drops, and it destroys the panel once the target is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIStatusPanel : MonoBehaviour
{
    /// <summary>
    /// Update copies this camera's rotation onto the panel every frame, so the panel stays turned
    /// toward the camera.
    /// </summary>
    public Transform cameraTransform;
    public RiumStatus _targetStatus;

    public Text text_levelLabel;
    public Text text_level;
    public Text text_age;
    public Text text_power;
    public Image image_life;
    public Image image_food;
    public Image image_power;

    public GameObject go_food;
    public GameObject go_life;

    public float offsetY = 0;

    /// <summary>
    /// Seconds left in the red flash. It is set to lifeRedColorTimeWait when life drops and counts
    /// down to 0 in Update.
    /// </summary>
    float lifeRedColorTimeCount;
    const float lifeRedColorTimeWait = 0.5f;
    Color color_origin_life;

    /// <summary>
    /// These hold the last values shown, so the text is rebuilt only when a value changes. All
    /// start at 0, so a first value of 0 is never written.
    /// </summary>
    int prev_level;
    int prev_age;
    int prev_power;
    int prev_life;

    // Start is called before the first frame update
    void Start()
    {
        color_origin_life = image_life.color;
    }

    // Update is called once per frame
    void Update()
    {
        transform.rotation = cameraTransform.rotation;

        // If count remains, turn image red
        if (lifeRedColorTimeCount > 0)
        {
            // The remaining time maps to the amount of red: 0.5 gives full red, 0.25 gives a half
            // blend, and 0 gives the original colour.
            float x = Mathf.InverseLerp(0, lifeRedColorTimeWait, lifeRedColorTimeCount);
            image_life.color = Color.Lerp(color_origin_life, Color.red, x);
            lifeRedColorTimeCount -= Time.deltaTime;
        }
        else
        {
            lifeRedColorTimeCount = 0;
            image_life.color = color_origin_life;
        }
    }

    // GUI Event
    private void OnGUI()
    {
        // When status is valid
        if (_targetStatus)
        {
            // Update position
            var pos = _targetStatus.transform.position;
            // The panel sits at the target's position, raised by the target's own showOffsetY; the
            // offsetY field on this class is not used for this.
            pos.y += _targetStatus.showOffsetY;
            transform.position = pos;

            // Update level
            if (_targetStatus.showLevel)
            {
                if (prev_level != _targetStatus.level)
                {
                    prev_level = _targetStatus.level;
                    text_level.text = prev_level + "";

                    
                }
            }
            else
            {
                // These elements are switched off when hidden, and nothing in this class switches
                // them back on.
                text_level.enabled = false;
                text_levelLabel.enabled = false;
            }

            // Update age
            if (_targetStatus.showAge)
            {
                if (prev_age != _targetStatus.age)
                {
                    prev_age = _targetStatus.age;
                    text_age.text = prev_age + "歳";
                }
            }
            else
            {
                text_age.enabled = false;
            }

            // Update power
            if (_targetStatus.showPower)
            {
                int power = _targetStatus.GetAttackPower() ;
                if (prev_power != power)
                {
                    prev_power = power;
                    text_power.text = prev_power + "";
                }
            }
            else
            {
                text_power.enabled = false;
                image_power.enabled = false;
            }
            
            // Check prev life
            if (prev_life > _targetStatus.life)
            {
                // This must run before prev_life is updated at the end of the block, because it
                // compares the previous life value with the current one.
                lifeRedColorTimeCount = lifeRedColorTimeWait;
            }

            // Update life
            if (_targetStatus.showLife)
            {
                // InverseLerp clamps the result to 0..1, so life above the maximum shows a full
                // bar. When the maximum is 0, the bar is empty.
                image_life.fillAmount = Mathf.InverseLerp(0, _targetStatus.GetLifeMax(), _targetStatus.life);
            }
            else
            {
                go_life.SetActive(false);
            }

            // Update food
            if (_targetStatus.showFood)
            {
                image_food.fillAmount = Mathf.InverseLerp(0, _targetStatus.GetFoodMax(), _targetStatus.food);
            }
            else
            {
                go_food.SetActive(false);
            }

            // Set prev values
            prev_life = _targetStatus.life;
        }
        else
        {
            // Unity's null check on _targetStatus is also false once the target is destroyed, so
            // the panel removes itself along with its target.
            Destroy(gameObject);
        }
 
    }

    public void SetTargetStatus(RiumStatus status)
    {
        _targetStatus = status;
    }
}
