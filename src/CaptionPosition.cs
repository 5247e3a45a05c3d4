/// <summary>
/// Three values naming where a caption goes: centre, top or bottom.
/// </summary>
public enum CaptionPosition {
	Center,
	CenterTop,
	CenterBottom
}
