using System;

namespace XXEngine.Net
{
    /// <summary>
    /// Mutable record of one connection's endpoint plus two status flags, exposed through plain get
    /// and set properties.
    /// </summary>
    public class SConnectInfo
    {
        private String ip;
        private Int32 port;
        private Boolean isConnect;
        private Boolean isNeedClose;
        public String Ip
        {
            get { return ip; }
            set { this.ip = value; }
        }

        public Int32 Port
        {
            get { return port; }
            set { this.port = value; }
        }

        public Boolean IsConnect
        {
            get { return isConnect; }
            set { this.isConnect = value; }
        }

        public Boolean IsNeedClose
        {
            get { return isNeedClose; }
            set { this.isNeedClose = value; }
        }
        public SConnectInfo()
        {

        }
        /// <summary>
        /// Returns the instance to a blank state, with an empty ip, port 0 and both flags false, so
        /// the same object can be reused.
        /// </summary>
        public void Clear()
        {
            Ip = "";
            Port = 0;
            IsConnect = false;
            IsNeedClose = false;
        }
    }
}
