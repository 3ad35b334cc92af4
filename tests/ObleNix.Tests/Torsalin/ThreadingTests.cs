/*
 * Exercises the task executor, its thread pool, the schedules and the scheduler with a gated job.
 * Tests start executors or pools, feed them Job instances whose Gate can hold Run open, and poll
 * with WaitFor until states, counters or listener records reach the expected value. Each test
 * stops and disposes what it created in finally. The schedule test checks next-run arithmetic
 * without any threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torsalin.Common.Scheduling;
using Torsalin.Common.Threading;
using Xunit;

namespace ObleNix.Tests.Torsalin
{
    public class ThreadingTests
    {
        /// <summary>
        /// Run blocks on Gate before counting, and Done signals a finished Run; Gate starts set, so
        /// Run proceeds at once unless a test resets it. Runs stays 0 for a job ended while
        /// blocked.
        /// </summary>
        private class Job : IRunnable
        {
            public readonly ManualResetEvent Gate = new ManualResetEvent(true);
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public int Runs;
            public void Run() { Gate.WaitOne(); Interlocked.Increment(ref Runs); Done.Set(); }
            public string Name { get { return "job"; } }
            public TaskState State { get; set; }
            public DateTime PooledTime { get; set; }
        }

        /// <summary>
        /// The list is locked because state changes can be reported from worker threads while the
        /// test reads it under the same lock.
        /// </summary>
        private class Listener : ITaskStateListener
        {
            public readonly List<TaskState> States = new List<TaskState>();
            public void OnTaskStateChange(TaskStateChangeEvent changeEvent) { lock (States) States.Add(changeEvent.State); }
        }

        /// <summary>
        /// Polls up to 500 times at 10 ms, about five seconds, then asserts the condition once more
        /// so a timeout fails the test instead of passing silently.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
                Thread.Sleep(10);
            Assert.True(condition());
        }

        [Fact]
        public void ExecutorRunsTasksAndCancelsQueuedAndRunningOnes()
        {
            var executor = new Executor(1, 10, true);
            executor.Start();
            var listener = new Listener();
            executor.AddTaskStateListener(listener);
            try
            {
                var running = new Job();
                // Resetting the gate keeps this job inside Run, occupying the only worker.
                running.Gate.Reset();
                executor.Execute(running);
                WaitFor(() => running.State == TaskState.Started);
                // Submitting a job that is already executing is rejected.
                Assert.Throws<ExecutorException>(() => executor.Execute(running));

                // один рабочий поток занят: второе задание ждёт в очереди пула
                var queued = new Job();
                executor.Execute(queued);
                // Cancelled while still queued, so it never reaches Run.
                Assert.Equal(TaskCancelResult.Success, executor.Cancel(queued, 1000));
                Assert.Equal(TaskState.Canceled, queued.State);

                // This job's gate is never opened, so its Runs of 0 below shows that cancellation
                // ended it while it was blocked.
                Assert.Equal(TaskCancelResult.Success, executor.Cancel(running, 5000));
                WaitFor(() => running.State == TaskState.Canceled);

                var finishing = new Job();
                executor.Execute(finishing);
                WaitFor(() => finishing.State == TaskState.Completed);
                // Running stopped at the gate and queued never left the queue; finishing ran once.
                Assert.Equal(new[] { 0, 0, 1 }, new[] { running.Runs, queued.Runs, finishing.Runs });
                Assert.False(executor.IsExecuting(finishing));
                // The Completed notification can arrive after the state change, so it is polled
                // separately.
                WaitFor(() => { lock (listener.States) return listener.States.Contains(TaskState.Completed); });
            }
            finally
            {
                executor.Stop(1000);
                executor.Dispose();
            }
        }

        [Fact]
        public void ExecutorStartedAgainAfterStopStillNotifiesItsListeners()
        {
            var executor = new Executor(1, 10, true);
            var listener = new Listener();
            executor.AddTaskStateListener(listener);
            try
            {
                // The listener is added once, before the first Start; each cycle waits for the
                // i-th Completed record, so a restart that dropped listeners would stall at i-1
                // and fail in WaitFor.
                for (int i = 1; i <= 200; i++)
                {
                    executor.Start();
                    executor.Execute(new Job());
                    WaitFor(() => { lock (listener.States) return listener.States.Count(s => s == TaskState.Completed) == i; });
                    executor.Stop(1000);
                }
            }
            finally
            {
                executor.Stop(1000);
                executor.Dispose();
            }
        }

        [Fact]
        public void PoolDisposedWithoutShutdownStopsItsWorkers()
        {
            // global:: is needed because inside namespace ObleNix.Tests.Torsalin a bare Torsalin
            // resolves to that namespace, and a bare ThreadPool would clash with
            // System.Threading.ThreadPool.
            var pool = new global::Torsalin.Common.Threading.ThreadPool(1, 10);
            var job = new Job();
            job.Gate.Reset();
            try
            {
                pool.Execute(job, null);
                // Count reaches 1 once the job occupies a worker; after Dispose it must drop to 0
                // even though the job is still blocked, and finally opens the gate to release that
                // thread.
                WaitFor(() => pool.Count == 1);
                pool.Dispose();
                WaitFor(() => pool.Count == 0);
            }
            finally
            {
                job.Gate.Set();
            }
        }

        [Fact]
        public void SchedulesComputeNextRunTimes()
        {
            // A 10:00 daily schedule: asked at 9:00 it gives 10:00 the same day, asked at 11:00 it
            // gives 10:00 the next day.
            var daily = new DailySchedule(null, null, new TimeSpan(10, 0, 0), null, 0, true);
            Assert.Equal(new DateTime(2030, 1, 1, 10, 0, 0), daily.NextExecution(new DateTime(2030, 1, 1, 9, 0, 0)));
            Assert.Equal(new DateTime(2030, 1, 2, 10, 0, 0), daily.NextExecution(new DateTime(2030, 1, 1, 11, 0, 0)));

            // Every 60 seconds: from 12:00:30 the next run is 12:01:00, aligned to the minute
            // rather than 60 seconds later.
            var everyMinute = new DailySchedule(60);
            Assert.Equal(new DateTime(2030, 1, 1, 12, 1, 0), everyMinute.NextExecution(new DateTime(2030, 1, 1, 12, 0, 30)));

            // An end date before the asked time leaves no next run, so null is returned.
            var ended = new DailySchedule(null, new DateTime(2029, 12, 31), null, null, 0, true);
            Assert.Null(ended.NextExecution(new DateTime(2030, 1, 1)));

            // 2030-01-02 - среда; ближайший понедельник - 7 января
            var weekly = new WeeklySchedule(null, null, new TimeSpan(8, 0, 0), null, 0, true);
            // Settings come as key='value' strings; days='1' is what selects Monday here.
            weekly.Parse(new List<string> { "days='1'" });
            Assert.Equal(new DateTime(2030, 1, 7, 8, 0, 0), weekly.NextExecution(new DateTime(2030, 1, 2, 12, 0, 0)));
        }

        [Fact]
        public void SchedulerRunsTaskThroughExecutorOnSchedule()
        {
            var executor = new Executor(2, 10, false);
            executor.Start();
            // The scheduler is built over the executor, so the executor is started first and
            // stopped after the scheduler in finally.
            IScheduler scheduler = new Scheduler(1, executor);
            var job = new Job();
            try
            {
                scheduler.AddTask(job, new List<ISchedule> { new DailySchedule(1) });
                // A WeeklySchedule built with defaults is refused when a task is added with it.
                Assert.Throws<SchedulerException>(() => scheduler.AddTask(new Job(), new List<ISchedule> { new WeeklySchedule() }));
                // The accepted task already has a next run time before the scheduler starts.
                Assert.NotNull(scheduler.GetSheduledTasks().Single().NextExecutionTime);

                scheduler.Start();
                // With a one-second daily schedule, Done must be signalled within five seconds.
                Assert.True(job.Done.WaitOne(5000));
                Assert.True(scheduler.RemoveTask(job));
            }
            finally
            {
                scheduler.Stop(1000);
                executor.Stop(1000);
                scheduler.Dispose();
                executor.Dispose();
            }
        }
    }
}
