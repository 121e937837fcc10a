namespace CALNEVEL
{
    // key item def ids past the ones KeyItemTypes names
    public enum KeyItem
    {
        goblinLord3Summon = 20
    }
}
