namespace CYVENIA.Meteo.Container
{
    /// <summary>
    /// Stands for the virtual block in the device choice: a port whose channels 1..9 are polled in
    /// turn (LinkTreeElement.AddVirtualBlock).
    /// </summary>
    [Descriptor("Виртуальный блок", null)]
    internal class VirtualBlock
    {
    }
}
