/*
 * Contract for a system whose Initialize runs the callback once its start-up is done.
 */
using System;

namespace Valbezo
{
	public interface ISystem
	{
		void Initialize(Action callback);
	}
}
