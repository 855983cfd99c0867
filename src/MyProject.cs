namespace MeltaRix.My
{
    // What Visual Basic generates for My: My.Computer is this computer.
    static class MyProject
    {
        public static readonly Microsoft.VisualBasic.Devices.Computer Computer = new Microsoft.VisualBasic.Devices.Computer();
    }
}
