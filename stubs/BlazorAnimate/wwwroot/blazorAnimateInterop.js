// Stand-in for the BlazorAnimate script: the stand-in Animate shows its content without animation.
