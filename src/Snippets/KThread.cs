/*
 * Wraps a Thread that runs a KThreadStart delegate and exposes only starting and naming it; the
 * thread is made in the constructor and runs from Start.
 */
using System.Threading;


namespace Snippets
{
    class KThread
    {

        public KThread(KThreadStart startFunc)
        {
            thread = new Thread(startFunc.Invoke);
        }

        Thread thread;

        public void Start()
        {
            if (thread != null)
            {
                thread.Start();
            }
        }

        public void setName(string name)
        {
            if (thread != null)
            {
                thread.Name = name;
            }
        }
    }
}
