/// <summary>
/// Holds the keyword strings of the scenario language. The first block names the command types,
/// which are matched against a line's first word; the remaining blocks are the command words,
/// matched against its second word.
/// </summary>
public class ScenarioCommandConfig
{
    /// <summary>
    /// Compared case-sensitively. Actor is matched by substring so that a number may follow it; the
    /// other type names must match exactly.
    /// </summary>
    public const string CommandTypeActor = "Actor";
    public const string CommandTypeLabel = "Label";
    public const string CommandTypeBackground = "Background";
    public const string CommandTypeMessage = "Message";
    public const string CommandTypeMask = "Mask";
    public const string CommandTypeSelect = "Select";
    public const string CommandTypeControl = "Control";
    public const string CommandTypeEffect = "Effect";
    public const string CommandTypeBGM = "BGM";
    public const string CommandTypeSE = "SE";

    /// <summary>
    /// Command words repeat across types (Load, Set, Show and Hide appear several times), so a
    /// word's meaning depends on the type word in front of it.
    /// </summary>
    public const string ActorCommandLoad = "Load";
    public const string ActorCommandSet = "Set";
    public const string ActorCommandFace= "Face";
    public const string ActorCommandShow = "Show";
    public const string ActorCommandHide = "Hide";
    public const string ActorCommandShowFade = "ShowFade";
    public const string ActorCommandHideFade = "HideFade";
    public const string ActorCommandFront = "Front";
    public const string ActorCommandBack = "Back";
    public const string ActorCommandCenter = "Center";
    public const string ActorCommandRight = "Right";
    public const string ActorCommandLeft = "Left";
    public const string ActorCommandShake = "Shake";
    public const string ActorCommandBlink = "Blink";
    public const string ActorCommandFlip = "Flip";
    public const string ActorCommandNoFlip = "NoFlip";

    public const string BackgroundCommandLoad = "Load";
    public const string BackgroundCommandSet = "Set";
    public const string BackgroundCommandShow = "Show";
    public const string BackgroundCommandHide = "Hide";

    /// <summary>
    /// ScenarioLogController reads Text and Name when it builds the backlog; there, a
    /// &lt;Player&gt; inside a Text parameter is replaced with the user name.
    /// </summary>
    public const string MessageCommandText = "Text";
    public const string MessageCommandName = "Name";
    public const string MessageCommandAlign = "Align";

    /// <summary>
    /// Set takes the label from its parameter, and any other Label word becomes the label itself.
    /// So "Label Init" and "Label End" mark the groups that IsInitCommandGroup and
    /// IsEndCommandGroup look for.
    /// </summary>
    public const string LabelCommandSet = "Set";
    public const string LabelCommandInit = "Init";
    public const string LabelCommandStart = "Start";
    public const string LabelCommandJump = "Jump";
    public const string LabelCommandEnd = "End";

    public const string MaskCommandLoad = "Load";
    public const string MaskCommandSetRule = "SetRule";
    public const string MaskCommandSetTexture = "SetTexture";
    public const string MaskCommandSetWhite = "SetWhite";
    public const string MaskCommandSetBlack = "SetBlack";
    public const string MaskCommandFadeIn = "FadeIn";
    public const string MaskCommandFadeOut = "FadeOut";
    public const string MaskCommandShow = "Show";
    public const string MaskCommandHide = "Hide";
    public const string MaskCommandFront = "Front";
    public const string MaskCommandBack = "Back";

    /// <summary>
    /// Its parameter is a comma list of jump-label and text pairs joined by a colon, for example
    /// "yes:Accept,no:Refuse".
    /// </summary>
    public const string SelectCommandChoice = "Choice";

    public const string ControlCommandAuto = "Auto";

    public const string EffectCommandLoad = "Load";
    public const string EffectCommandShow = "Show";
    public const string EffectCommandHide = "Hide";
    public const string EffectCommandShake = "Shake";
    public const string EffectCommandPause = "Pause";
    public const string EffectCommandResume = "Resume";
    public const string EffectCommandFlush = "Flush";
    public const string EffectCommandWhiteFade = "WhiteFade";

    public const string BGMCommandLoad = "Load";
    public const string BGMCommandPlay = "Play";
    public const string BGMCommandStop = "Stop";
    public const string BGMCommandPause = "Pause";
    public const string BGMCommandResume = "Resume";
    public const string BGMCommandSetVolume = "SetVolume";
    public const string BGMCommandSetFadeIn = "SetFadeIn";
    public const string BGMCommandSetFadeOut = "SetFadeOut";
    public const string BGMCommandSetLoop = "SetLoop";

    /// <summary>
    /// These four are the only words SEListener acts on; any other SE word is logged as not
    /// implemented.
    /// </summary>
    public const string SECommandLoad = "Load";
    public const string SECommandPlay = "Play";
    public const string SECommandStop = "Stop";
    public const string SECommandSetVolume = "SetVolume";
}
