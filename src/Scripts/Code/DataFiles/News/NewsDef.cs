using System;

namespace CALNEVEL {
    [Serializable]
    public class NewsDef {
        public int id;
        public SerializableDateTime showTime;
        public string titleToken;
        public string bodyToken;

        public bool Available() {
            return showTime.ToDateTime <= ServerManager.CurrentDateTime;
        }
    }
}
