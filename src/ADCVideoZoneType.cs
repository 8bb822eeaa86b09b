/*
 * Lists the video zone kinds: None, Interstitial and V4VC.
 */
using UnityEngine;

 public enum ADCVideoZoneType
 {
  None,
  Interstitial,
  V4VC
 }
