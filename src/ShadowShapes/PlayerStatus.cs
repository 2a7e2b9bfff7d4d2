/*
 * Enumerates a player's status: watching, selected, or one of four button states.
 */
namespace ShadowShapes {
    enum PlayerStatus {
        Watching, Selected, BtnA, BtnB, BtnX, BtnY
    }
}
