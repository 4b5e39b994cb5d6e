/*
 * Gives assistive technology a name for a multimedia element: its FileName when that is not null,
 * otherwise its element Name.
 */
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Framework.Automation.Peers;

namespace Sytazo.Paint.Features.Automation.Peer;

public class MultimediaElementAutomationPeer : ElementAutomationPeer
{
	public MultimediaElementAutomationPeer(MultimediaElement owner)
		: base(owner)
	{
	}

	protected override string GetNameCore()
	{
		MultimediaElement multimediaElement = (MultimediaElement)base.Owner;
		return multimediaElement.FileName ?? multimediaElement.Name;
	}
}
