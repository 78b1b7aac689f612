/*
 * Form state filled in by AvatarStep and ClanStep.
 */
using quarefen.jalrolix.commons;

namespace quarefen.jalrolix.initiation.ui {
    public class InitiationFormData {
        public HubyAvatar selectedAvatar;
        public HubyClan selectedClan;
    }
}
