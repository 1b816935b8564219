namespace Handlers
{
    /// <summary>
    /// Handles a chatbot response: the text of the reply and the slots that came with it.
    /// </summary>
    public interface ResponseHandler
    {
        void execute(string texto, RasaMessageSerializers.SlotsDictFromRasa slots);
    }
}
