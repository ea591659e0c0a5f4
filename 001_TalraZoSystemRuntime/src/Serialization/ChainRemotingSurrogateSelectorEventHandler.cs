namespace TalraZo.System.Runtime.Serialization
{
    public delegate void ChainRemotingSurrogateSelectorEventHandler(object sender, ChainRemotingSurrogateSelectorEventArgs e);
}
