/*
 * Process-wide test state. StartTest and StopTest set the test kind and running flag, and
 * TestStateChanged fires when the flag changes.
 */
using System;

namespace Globals
{
    public static class Session
    {
        private static bool m_testRunning = false;
        private static bool m_updateChecking = false;

        static Session()
        {
            m_testRunning = false;
        }

        /// <summary>
        /// TestKind is assigned before TestRunning, so handlers raised by the flag change already
        /// see the new kind.
        /// </summary>
        public static void StartTest(TestKind testKind)
        {
            TestKind = testKind;
            TestRunning = true;
        }

        public static void StopTest()
        {
            TestKind = TestKind.None;
            TestRunning = false;
        }

        public static bool TestRunning
        {
            get { return m_testRunning; }
            private set
            {
                // The event fires only on a real change, so a second StartTest while running
                // raises nothing.
                if (value != m_testRunning)
                {
                    m_testRunning = value;
                    if (TestStateChanged != null) TestStateChanged();
                }
            }
        }
        public static TestKind TestKind { get; private set; }
        
        /// <summary>
        /// A plain flag with no event.
        /// </summary>
        public static bool AutomaticUpdateRunning
        {
            get { return m_updateChecking; }
            set { m_updateChecking = value; }
        }
        

        public static Action TestStateChanged;
        /// <summary>
        /// Scanning is allowed exactly when no test is running.
        /// </summary>
        public static bool AllowScan
        {
            get { return (!m_testRunning); }
        }

    }
}
