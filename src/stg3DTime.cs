/*
 * Runs countdown timers that advance only while idleHeroGameManager.Instance.isGameStarted is
 * true. Awake stores the instance in the static time field. AddTimer registers a timer and returns
 * its id. Update adds frame time to each timer and passes that id to its callback each time the
 * timer fires.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游戏计时器: timers that count game time only while the fight has started.
/// </summary>
public class stg3DTime : MonoBehaviour
{
    public static stg3DTime time;

    class timerItem
    {
        public int index;
        public float delay;
        public float elapsed;
        public int count;
        public System.Action<int> callback;
    }

    // 每个计时器的编号在一次运行中都不重复
    static int timerIndex;
    List<timerItem> timers = new List<timerItem>();

    void Awake()
    {
        time = this;
    }

    // 添加计时器: 每过 delay 秒回调一次, 共 count 次
    public int AddTimer(float delay, int count, System.Action<int> callback)
    {
        timerIndex++;
        timers.Add(new timerItem { index = timerIndex, delay = delay, count = count, callback = callback });
        return timerIndex;
    }

    public int getTimersCount()
    {
        return timers.Count;
    }

    public void clearAllTimers()
    {
        timers.Clear();
    }

    void Update()
    {
        if (!idleHeroGameManager.Instance.isGameStarted)
        {
            return;
        }
        // Loops over a copy and checks membership again, so a callback can add or remove timers,
        // or call clearAllTimers, without breaking the loop.
        foreach (timerItem timer in timers.ToArray())
        {
            if (!timers.Contains(timer))
            {
                continue;
            }
            timer.elapsed += Time.deltaTime;
            // After a long frame the timer can fire more than once, for example delay 1 and
            // elapsed 2.5 fire twice and leave 0.5.
            while (timer.elapsed >= timer.delay && timer.count > 0 && timers.Contains(timer))
            {
                timer.elapsed -= timer.delay;
                timer.count--;
                // 先移除已结束的计时器, 回调中读到的数量才是还没出现的
                if (timer.count == 0)
                {
                    timers.Remove(timer);
                }
                timer.callback(timer.index);
            }
        }
    }
}
