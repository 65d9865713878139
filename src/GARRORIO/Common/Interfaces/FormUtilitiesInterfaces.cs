/*
 * Contracts for form utilities. A master dialog exposes Start, Process and End steps as
 * parameterless Step delegates, a message form exposes its DialogMessage and the panel that shows
 * it, and a worker runs DoWork.
 */
using System.Resources;
using System.Windows.Forms;
namespace GARRORIO.Common.Interfaces
{
    public delegate void Step();
    public interface IMasterDialog
    {
        Step Start { get; }
        Step Process { get; }
        Step End { get; }
    }
    public interface IMessageForm
    {
        GARRORIO.Common.DialogMessage DialogMessage { get; }
        Control MessagePanel { get; }
    }
    public interface IWorker
    {
        void DoWork();
    }
}
