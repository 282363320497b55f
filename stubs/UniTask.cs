// Stand-in for UniTask (Cysharp.Threading.Tasks), not UniTask: Delay hands on to Task.Delay.
using System;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public static class UniTask
    {
        public static Task Delay(int millisecondsDelay) => Task.Delay(millisecondsDelay);

        public static Task Delay(TimeSpan delayTimeSpan) => Task.Delay(delayTimeSpan);
    }
}
