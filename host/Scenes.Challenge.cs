// The challenge-a-friend screen: the signed-in user's friends from the server, paged and filtered
// by name, and the message box that tells whether the challenge was sent.
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildChallenge()
    {
        GameObject gui = MenuBase("Challenge_Title", "FriendSelector_FilterArea", "FriendSelector_FilterLabel", "FriendSelector_FilterField",
            "FriendSelector_FilterButton", "FriendSelector_Prev", "FriendSelector_PrevIcon", "FriendSelector_Next", "FriendSelector_NextIcon",
            "Challenge_Cancel", "Challenge_Challenge",
            "EndChallenge_MessagePanel", "EndChallenge_MessageLabel", "EndChallenge_MessageValue", "EndChallenge_MessageButton");
        Help();
        AudioVideo();
        Prefabs.Dictionaries();

        // The level's backdrop fills the screen; the friend grid (5 tiles a row, 3 rows) lies below
        // the other elements. Tiles are laid out from the first tile's rect, with the thumb and name
        // at the same offsets in each.
        Build.Element("Challenge_Backdrop", 0, 0, Screen.width, Screen.height);
        Build.Element("FriendSelector_ListArea", 36, 356, 728, 164, Build.Texture("friendselector_listarea"));
        Build.Element("FriendSelector_Grid", 40, 360, 720, 156);
        Build.Element("FriendSelector_Tile", 40, 360, 144, 52);
        Build.Element("FriendSelector_Thumb", 44, 364, 44, 44);
        Build.Element("FriendSelector_Name", 92, 364, 88, 44);

        ChallengeFriend screen = gui.AddComponent<ChallengeFriend>();
        screen.blackBG = Build.Texture("black_bg");
        screen.leftArrowNormal = Build.Texture("arrow_left");
        screen.rightArrowNormal = Build.Texture("arrow_right");
        screen.leftArrowHover = Build.Texture("arrow_left_hover");
        screen.rightArrowHover = Build.Texture("arrow_right_hover");
        screen.leftArrowDisabled = Build.Texture("arrow_left_disabled");
        screen.rightArrowDisabled = Build.Texture("arrow_right_disabled");
        screen.thumbBorderNormal = Build.Texture("thumb_border");
        screen.thumbBorderSelected = Build.Texture("thumb_border_selected");
        screen.borderThickness = 2f;
        screen.styleTitle = new GUIStyle { name = "challenge_title", font = Build.Font, fontSize = 22 };
        screen.styleSearchLabel = new GUIStyle { name = "search_label", font = Build.Font };
        screen.styleSearchField = new GUIStyle { name = "search_field", font = Build.Font };
        screen.styleSearchButton = new GUIStyle { name = "search_button", font = Build.Font };
        screen.styleFeedback = new GUIStyle { name = "feedback", font = Build.Font };
        screen.styleUsernames = new GUIStyle { name = "usernames", font = Build.Font, fontSize = 11 };
        screen.stylePageButtons = new GUIStyle { name = "page_buttons", font = Build.Font };

        Build.Object("Message", "Message").AddComponent<Message>();
    }
}
