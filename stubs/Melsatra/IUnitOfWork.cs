// Stand-in for Melsatra.Data's unit of work: commits what was written.
namespace Melsatra.Data
{
	public interface IUnitOfWork
	{
		void Commit();
	}
}
