using System.Collections;
using Photon.Realtime;

namespace Director.Scripts
{
    /// <summary>
    /// One step of a scene script. Concrete actions need a public parameterless constructor, since
    /// ComponentManager and ActionBehaviour create them by reflection and map them by Type.
    /// </summary>
    public interface IAccion : IInterceptable
    {
        /// <summary>
        /// Key that identifies the action class in a script file.
        /// </summary>
        string Type { get; }

        string Key { get; set; }

        /// <summary>
        /// The setter receives the raw JSON data of the step and parses it into the action's data.
        /// </summary>
        object Data { get; set; }

        string Name { get; }

        string Description { get; }

        /// <summary>
        /// Prepares resources before the script plays, e.g. generated audio.
        /// </summary>
        IEnumerator PreLoad();

        /// <summary>
        /// Binds the action to the scene. With a null observer the action reports its completion to
        /// the executor through NotifyRPC.
        /// </summary>
        void Configure(Player executor, IObserver observer);

        IEnumerator Execute();

        /// <summary>
        /// Toggles the pause and returns whether the action is now paused.
        /// </summary>
        bool Pause();

        /// <summary>
        /// Brings the scene to the state the action leaves it in, without playing it out.
        /// </summary>
        IEnumerator Skip();
    }
}
