/*
 * Runs a delegate on a new single-threaded-apartment thread and blocks until it ends. The generic
 * overload stores the delegate in a helper whose Start method is the thread's entry point and
 * saves the result, read back after the join.
 */
using System.Threading;


namespace TelbeRen.ValiFrame.Base
{
    public static class VFApartmentStateControl
    {
        //  //  //  //  //  STATIC METHODS  //  //  //  //  //

        public static void EnforceSTA(ThreadStart method)
        {
            Thread thread = new Thread(method.Invoke);
            // The apartment state must be set before Start; setting it afterwards throws.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }
        public static T EnforceSTA<T>(VFFunc<T> method)
        {
            ReturnValueEncapsulation<T> encaps = new ReturnValueEncapsulation<T>();
            return encaps.EnforceSTA(method);
        }

        //  CLASS ReturnValueEncapsulation
        internal class ReturnValueEncapsulation<T>
        {
            private VFFunc<T> m_Method;
            private T m_ReturnValue;

            public T EnforceSTA(VFFunc<T> method)
            {
                m_Method = method;
                VFApartmentStateControl.EnforceSTA(new ThreadStart(this.Start));
                // Safe to read here because the thread was joined, so Start has finished writing
                // it.
                return m_ReturnValue;
            }
            void Start()
            {
                m_ReturnValue = m_Method.Invoke();
            }
        }
    }
}
