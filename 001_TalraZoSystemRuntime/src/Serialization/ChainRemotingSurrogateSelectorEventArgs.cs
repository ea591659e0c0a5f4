/*
 * Event data that pairs a surrogate selector with the streaming context it goes with; the
 * constructor stores both exactly as given, with no null checks, and the two properties only
 * return them.
 */
namespace TalraZo.System.Runtime.Serialization
{
  public class ChainRemotingSurrogateSelectorEventArgs : global::System.EventArgs
  {
    private ISurrogateSelector surrogateSelector;
    private StreamingContext streamingContext; 

    public ChainRemotingSurrogateSelectorEventArgs(
      ISurrogateSelector selector,
      StreamingContext context) {

        surrogateSelector = selector;
        streamingContext = context;
    }

    public ISurrogateSelector SurrogateSelector { 
      get { 
        return surrogateSelector; 
      }
    }

    public StreamingContext StreamingContext { 
      get { 
        return streamingContext; 
      }
    }
  }
}
