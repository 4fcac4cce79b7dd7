using System;
using UnityEngine;

/// A developer message queued by GuiManager for the on-screen error log.
public class DevMessage
{
}
