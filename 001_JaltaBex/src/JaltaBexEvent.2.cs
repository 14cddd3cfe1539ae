namespace JaltaBex
{
    /// <summary>
    /// General event callback plus one with no arguments.
    /// </summary>
    public delegate void JaltaBexEventHandler (JaltaBexEvent evt) ;
    public delegate void JaltaBexHandler();
}
