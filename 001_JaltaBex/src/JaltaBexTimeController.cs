/*
 * Runs callback timers against game time. JaltaBexTime keeps a static list of JaltaBexTimeInfo
 * entries and hands out increasing ids. updateTime must be called each frame with the current game
 * time, so each entry can fire its handler once its duration has passed. An entry whose
 * repeatCount is above 0 disposes itself after that many firings, which unsubscribes its handlers
 * and takes it out of the list. pause and resume flip every listed entry, and resuming rebases
 * each start time so the time spent paused is not counted.
 */
using System;
using System.Collections.Generic;

namespace JaltaBex
{
    public class JaltaBexTimeInfo
    {
        public uint id = 0;
        public int repeatCount = 1;
        /// <summary>
        /// Counts firings so far; it is only checked when repeatCount is above 0.
        /// </summary>
        int curRepeatCount = 0;
        double startTime = 0;
        double passTime = 0;
        double totalTime = 0;
        bool _isPause = false;
        public bool isPause
        {
            set
            {
                _isPause = value;
                if (value == false)
                {
                    // Rebasing the start keeps the time that elapsed before the pause: with
                    // duration 5, paused after 2 and resumed at game time 100, startTime becomes
                    // 98, so the timer fires at 103.
                    startTime = JaltaBexGame.curGameTime - passTime;
                }
            }
            get
            {
                return _isPause;
            }
        }
        private event JaltaBexTimeEventHandler onTimeEvent;
        public JaltaBexTimeInfo(double duration, JaltaBexTimeEventHandler handler)
        {
            this.startTime = JaltaBexGame.curGameTime;
            this.totalTime = duration;
            this.onTimeEvent += handler;
        }
        /// <summary>
        /// Restarts both the wait and the firing count from the current game time.
        /// </summary>
        public void reset()
        {
            passTime = 0;
            startTime = JaltaBexGame.curGameTime;
            curRepeatCount = 0;
        }
        public void update(double gTime)
        {
            if(_isPause == true)
            {
                return;
            }
            passTime = gTime - startTime;
            if (passTime >= totalTime)
            {
                // After firing, the next wait starts at the frame time that fired it, so any
                // overshoot past totalTime is dropped rather than carried over.
                startTime = gTime;
                passTime = 0;
                if (onTimeEvent != null) {
                    onTimeEvent();
                }
                // A repeatCount of 0 or less never ends; the timer keeps firing until it is
                // removed.
                if (this.repeatCount > 0)
                {
                    curRepeatCount += 1;
                    if (curRepeatCount >= this.repeatCount)
                    {
                        // dispose takes this entry out of the shared list while updateTime is
                        // iterating it, which is why that loop checks the slot afterwards.
                        dispose();
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Unsubscribes every handler, then removes this timer from JaltaBexTime's list.
        /// </summary>
        public void dispose()
        {
            if(this.onTimeEvent != null)
            {
                Delegate[] list = this.onTimeEvent.GetInvocationList();
                foreach (JaltaBexTimeEventHandler del in list)
                {
                    this.onTimeEvent -= del;
                }
                Array.Clear(list, 0, list.Length);
                this.onTimeEvent = null;
            }
            JaltaBexTime.removeTime(this);
        }
        /// <summary>
        /// The finalizer only logs the id when the garbage collector reclaims the entry.
        /// </summary>
        ~JaltaBexTimeInfo()
        {
            JaltaBexConsole.writeLine("### JaltaBexTimeInfo has deinit..." + this.id);
        }
    }
    //不需要手动释放的定时器
    public class JaltaBexTime
    {
        /// <summary>
        /// Ids start at 1 and only grow, so they are never reused.
        /// </summary>
        private static uint totalId = 0;
        private static List<JaltaBexTimeInfo> timeInfoArr = new List<JaltaBexTimeInfo>();
        private static bool _isPause = false;
        /// <summary>
        /// Only reports the last pause or resume call; timers added after pause start unpaused.
        /// </summary>
        public static bool isPause
        {
            get
            {
                return _isPause;
            }
        }
        /// <summary>
        /// With the default repeatCount of 1 this behaves like setTimeout; pass 0 or less to repeat
        /// without end. The returned id is the handle for removeTime.
        /// </summary>
        public static uint setInterval(JaltaBexTimeEventHandler handler, double duration, int repeatCount = 1)
        {
            totalId += 1;
            JaltaBexTimeInfo info = new JaltaBexTimeInfo(duration, handler);
            info.id = totalId;
            info.repeatCount = repeatCount;
            timeInfoArr.Add(info);
            return totalId;
        }
        public static uint setTimeout(JaltaBexTimeEventHandler handler, double duration)
        {
            totalId += 1;
            JaltaBexTimeInfo info = new JaltaBexTimeInfo(duration, handler);
            info.id = totalId;
            info.repeatCount = 1;
            timeInfoArr.Add(info);
            
            return totalId;
        }
        public static void updateTime(double gameTime)
        {
            // Count is re-read on every pass because an update can dispose and remove its own
            // timer; the timer moved into its slot is then updated next.
            for(int i=0;i < timeInfoArr.Count; i++)
            {
                if(i < timeInfoArr.Count)
                {
                    JaltaBexTimeInfo info = timeInfoArr[i];
                    info.update(gameTime);
                    // If the slot now holds another entry, the one just updated removed itself, so
                    // step back and update the entry that shifted in.
                    if (i < timeInfoArr.Count && timeInfoArr[i] != info) i--;
                }
            }
        }
        //-- 暂停所有固定时间任务
        public static void pause()
        {
            _isPause = true;
            for (int i = 0; i < timeInfoArr.Count; i++)
            {
                timeInfoArr[i].isPause = true;
            }
        }
        //-- 恢复所有固定时间任务
        public static void resume()
        {
            _isPause = false;
            for (int i = 0; i < timeInfoArr.Count; i++)
            {
                timeInfoArr[i].isPause = false;
            }
        }
        //-- 所有任务开始时间重新计算
        public static void reset()
        {
            for (int i = 0; i < timeInfoArr.Count; i++)
            {
                timeInfoArr[i].reset();
            }
        }
        //-- 移除所有任务
        public static void removeAllTime()
        {
            // Each dispose removes its entry from the list, so the loop shrinks the list to empty.
            while(timeInfoArr.Count > 0)
            {
                JaltaBexTimeInfo info = timeInfoArr[0];
                info.dispose();
            }
        }
        //-- 通过ID移除一个任务
        public static void removeTime(uint id)
        {
            // dispose already takes the entry out of the list, and returning at once ends the
            // enumeration right after that change. An unknown id does nothing.
            foreach (JaltaBexTimeInfo info in timeInfoArr)
            {
                if (id == info.id)
                {
                    info.dispose();
                    timeInfoArr.Remove(info);
                    return;
                }
            }
        }
        /// <summary>
        /// Called from dispose; removing an entry that is not in the list does nothing.
        /// </summary>
        public static void removeTime(JaltaBexTimeInfo info)
        {
            timeInfoArr.Remove(info);
        }
    }
}
