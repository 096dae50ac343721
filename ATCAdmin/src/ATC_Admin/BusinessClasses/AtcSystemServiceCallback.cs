/*
 * Holds the mediator for the system service callback contract and declares no callback methods of
 * its own.
 */
using AtcDataContracts;
using System.ServiceModel;

namespace ATC_Admin.BusinessClasses
{
	[CallbackBehavior(UseSynchronizationContext = false)]
	public class AtcSystemServiceCallback : IAtcSystemServiceCallback
	{
		private readonly AdminMediator mMediator;

		public AtcSystemServiceCallback(AdminMediator mediator)
		{
			mMediator = mediator;
		}
	} // end class definition
} // end namespace definition
