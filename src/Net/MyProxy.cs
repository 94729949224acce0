/*
 * A web proxy that tallies failures so that a caller can drop it. Fail reports true from the third
 * net failure on, and each Succeed takes one failure back with no lower limit.
 */
using System;
using System.Net;

namespace NORDEREN.Net
{
    [Serializable]
    public class MyProxy : WebProxy
    {
        private int FailCounter = 0;
        
        public int MaxFail { get; set; }
        public DateTime LastUsed { get; set; }

        public MyProxy(string Host, int Port) : base(Host, Port)
        {
            LastUsed = DateTime.MinValue;
        }

        public bool Fail()
        {
            FailCounter++;
            return FailCounter > 2;
        }

        public void Succeed()
        {
            FailCounter--;
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}", this.Address.Host, this.Address.Port);
        }
    }
}
