/*
 * Parameterless signal that InvitationPopView dispatches after sliding out on go now.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class InvitationGoNowSigin : Signal
{
}
