/*
 * Delegate type for handlers that take two strings, named t and id.
 */
using System;

namespace JaltaBex.Platform
{
	public delegate void JaltaBexIAPEventHandler (String t, String id) ;
}
