/*
 * Defines a callback contract that receives a completed job's result through CompletedJob.
 */
using System;

namespace TelraNo.Trip.Obsaria.Session
{
  [CLSCompliant(true)]
	public interface TdbJobResultSink
	{
		void CompletedJob(TdbJobResult result);
	}
}
