using System;

namespace CALNEVEL
{
    [Serializable]
    public class CreditDef
    {
        public string name;
        public bool isGraphic;
        public UILabelColorType nameColorType;
        public UILabelStrokeType nameStrokeType;

        public string position;
        public UILabelColorType positionColorType;
        public UILabelStrokeType positionStrokeType;

        public float displayTime;
    }
}
