/*
 * Runs a day–night cycle made of eight timed phases. Each frame Update blends ambient sky colour,
 * light colour, intensity and shadow strength from the current phase to the next by the time spent
 * in the phase. It also turns the sun by how far the whole day has gone. When a phase's time runs
 * out, EndCurrentCycle moves on; after the last phase it adds a day, notifies FreeModeManager and
 * starts over. Set_TotalDaytimeCount restores a saved time of day by snapping it to the start of
 * the phase it falls in.
 */
using UnityEngine;

public class CycleSetting
{
    public Color skyColor;
    public Color equaterColor;

    public Color dayLightColor;
    public float dayLightIntensity;
    public float shadowStrength;

    public float AtomosphereThickness;

    // Time length per setting
    public int timeLength;
    /// <summary>
    /// The arguments are read in this order: ambient sky colour, light colour, intensity, shadow
    /// strength, atmosphere thickness and phase length. equaterColor is not set here.
    /// </summary>
    public CycleSetting(Color sky, Color light, float intens , float shadow , float atomos , int length )
    {
        skyColor = sky;
        dayLightColor = light;
        dayLightIntensity = intens;
        shadowStrength = shadow;
        AtomosphereThickness = atomos;
        timeLength = length;
    }
}
public class MaingameDayCycle : MonoBehaviour
{
    [Header("=== Save State ===")]
    public int dayCount;
    /// <summary>
    /// This is the elapsed time across the whole day, from 0 up to the sum of all phase lengths
    /// (240 with the table below). It drives the sun angle and Get_CurrentHour.
    /// </summary>
    public float totalDaytimeCount;
    /// <summary>
    /// This is the time spent in the current phase. It is compared with nextCycle's timeLength.
    /// </summary>
    public float timeCount;
    public int currentCycle;
    public int nextCycle;

    [Header("===  ===")]
    public float cycleSpeed = 1;

    public Light dayLight;
    public Material mat_skybox;

    float totalOneDayTimeLength;

    /// <summary>
    /// There are eight phases of 30 units each, so one day lasts 240 units of time × cycleSpeed.
    /// </summary>
    CycleSetting[] setting = new CycleSetting[]
    {
        new CycleSetting(new Color(0.5f,0.5f,0.5f) , new Color(0,0,0.5f) , 0.1f , 0.25f , 5 , 30 ),
        new CycleSetting(new Color(0.5f,0.5f,0.5f) , new Color(0,0,0.5f) , 0.1f , 0.25f , 5 , 30 ),
        new CycleSetting(new Color(0.8f,0.5f,0.5f) , new Color(1.0f,0.5f,0) , 0.5f , 0.5f , 1 , 30 ),
        new CycleSetting(new Color(0.8f,0.8f,0.8f) , new Color(1.0f,0.98f,0.9f) , 0.8f , 1f, 0.5f , 30 ),
        new CycleSetting(new Color(0.8f,0.8f,0.8f) , new Color(1.0f,0.98f,0.9f) , 1f , 1f , 0.5f , 30 ),
        new CycleSetting(new Color(0.8f,0.8f,0.8f) , new Color(1.0f,0.98f,0.9f) , 1f , 1f, 0.5f , 30 ),
        new CycleSetting(new Color(0.8f,0.5f,0.5f) , new Color(1.0f,0.5f,0) , 0.5f , 0.5f , 0.75f , 30 ),
        new CycleSetting(new Color(0.5f,0.5f,0.5f) , new Color(0,0,0.5f) , 0.5f , 0.25f , 5 , 30 )
    };

    private void Awake()
    {
        for (int i = 0; i < setting.Length; i++)
        {
            totalOneDayTimeLength += setting[i].timeLength;
        }

        dayCount = 0;
        // The game starts in phase 2. Its start time, 2 × 30 = 60, assumes every phase lasts 30;
        // 60 of 240 gives hour 6.
        currentCycle = 2;
        nextCycle = 3;

        totalDaytimeCount = currentCycle * 30;
    }

    // Update is called once per frame
    void Update()
    {
        // The blend factor uses the next phase's length as the length of the change into it. For
        // example, 15 of 30 gives t = 0.5, which is halfway between the two settings.
        float t = Mathf.InverseLerp(0, setting[nextCycle].timeLength, timeCount);

        // Lerp setting 
        RenderSettings.ambientSkyColor = Color.Lerp(setting[currentCycle].skyColor, setting[nextCycle].skyColor, t);

        dayLight.color = Color.Lerp(setting[currentCycle].dayLightColor, setting[nextCycle].dayLightColor, t);

        // The light intensity is always scaled down to three quarters of the blended table value.
        dayLight.intensity = 0.75f * Mathf.Lerp(setting[currentCycle].dayLightIntensity, setting[nextCycle].dayLightIntensity, t);
        dayLight.shadowStrength = Mathf.Lerp(setting[currentCycle].shadowStrength, setting[nextCycle].shadowStrength, t);

        // Lerp by total time
        float total_t = Mathf.InverseLerp(0, totalOneDayTimeLength, totalDaytimeCount);

        // Change sun pos
        dayLight.transform.rotation = Quaternion.Euler( Mathf.Lerp(-100,260, total_t), -45, 0);

        // Count up
        timeCount += Time.deltaTime * cycleSpeed;
        // Both counters move by deltaTime × cycleSpeed. The sun's X angle above goes from -100 to
        // 260 degrees, one full turn per day; at 60 of 240 it is -10.
        totalDaytimeCount += Time.deltaTime * cycleSpeed;

        // count reset
        if (timeCount >= setting[nextCycle].timeLength)
        {
            // Only one phase change is handled per frame. The overshoot stays in timeCount for the
            // next phase.
            EndCurrentCycle();

            
        }
    }

    /// <summary>
    /// The loaded time is held below the day length (at most 239), and InverseLerp turns negative
    /// values into 0.
    /// </summary>
    public void Set_TotalDaytimeCount( float loadTime ) {

        if (loadTime >= totalOneDayTimeLength)
        {
            loadTime = totalOneDayTimeLength - 1;
        }

        float load_t = Mathf.InverseLerp(0, totalOneDayTimeLength, loadTime);

        totalDaytimeCount = load_t * totalOneDayTimeLength;

        // Search cycle number
        int resultNumber = 0;

        float setting_prev = 0;
        float setting_current = 0;

        for (int i = 0; i < setting.Length; i++)
        {
            setting_current += setting[i].timeLength;

            // This finds the phase whose range from start to end contains the time and snaps the
            // total back to that start. For example, 75 falls in phase 2 (60–90), so the total
            // becomes 60.
            if (totalDaytimeCount >= setting_prev && totalDaytimeCount < setting_current)
            {
                resultNumber = i;
                totalDaytimeCount = setting_prev;

                break;
            }

            setting_prev += setting[i].timeLength;
        }

        // Save cycle number
        currentCycle = resultNumber;

        // Update next cycle number
        SetNextCycle();
    }

    public void Set_CurrentDay(int d)
    {
        dayCount = d;
    }
    public int Get_CurrentDay()
    {
        return dayCount;
    }

    // Get current hour from total count and total one time
    public int Get_CurrentHour()
    {
        // This maps the day's progress to hours: 60 of 240 is 0.25, and 0.25 × 24 gives hour 6.
        float prog = Mathf.InverseLerp(0, totalOneDayTimeLength, totalDaytimeCount);
        
        // Prog:0~1 -> 0~24
        prog *= 24;

        return Mathf.FloorToInt(prog);
    }

    void Add_DayCount(int value)
    {
        dayCount += value;

        // Limit by 9,999,999
        if (dayCount >= 9999999)
        {
            // The count is capped, but FreeModeManager is still told about the full increment even
            // when the cap applies.
            dayCount = 9999999;
        }

        // ++++ Call FreeModeManager
        FreeModeManager.Get().Day_NextDay(value);
    }

    void EndCurrentCycle()
    {
        // Sub time
        timeCount -= setting[nextCycle].timeLength;

        // Count up
        currentCycle++;
        // When the last phase ends, a day is added and both the phase and the total time start
        // again from 0.
        if (currentCycle >= setting.Length)
        {
            Add_DayCount(1);
            totalDaytimeCount = 0;

            // Reset cycle
            currentCycle = 0;
        }

        SetNextCycle();
    }

    /// <summary>
    /// The next phase is the following index in the table, and after phase 7 it goes back to phase
    /// 0.
    /// </summary>
    void SetNextCycle()
    {
        nextCycle = currentCycle + 1;
        if (nextCycle >= setting.Length)
        {
            nextCycle = 0;
        }
    }
}
