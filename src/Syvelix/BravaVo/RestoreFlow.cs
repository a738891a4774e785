/*
 * Base for restore flows: the owner sets successEvent and failEvent, then calls Start.
 */
using System;

namespace Syvelix.BravaVo
{
	public abstract class RestoreFlow
	{
		public Action successEvent;

		public Action<string> failEvent;

		public abstract void Start();

		public abstract void OnSubscribeSuccess();

		public abstract void OnSubscribeError();
	}
}
