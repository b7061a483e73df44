/*
 * Declares one call that builds an IESIStructure from a document path.
 */
using SafePLC.LORRITOR.Import.Model;

namespace PrilaVo.View.Services.Collector.Interfaces
{
	public interface IESIService
	{
		IESIStructure GetStructure(string documentPath);
	}
}
