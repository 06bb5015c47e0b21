// Stand-in for the engineering host's API: the host program cannot run here (see the README).
namespace Siemens.Engineering
{
    /// <summary>An object of the host's object model.</summary>
    public interface IEngineeringObject
    {
    }
}
