/*
 * Shows the completed-challenge counts for the Woky, bonus and clan types as plain numbers, taken
 * from the data that QuestsView.UpdateQuests passes in.
 */
using TMPro;
using UnityEngine;

namespace quarefen.jalrolix.main.ui
{
    public class TableauManager : MonoBehaviour
    {

        [SerializeField]
        TextMeshProUGUI wokiCompleted;

        [SerializeField]
        TextMeshProUGUI bonusCompleted;

        [SerializeField]
        TextMeshProUGUI clanCompleted;


        public void Init(commons.models.DefisData data)
        {
            this.wokiCompleted.text = data.defiWokiCompleted.ToString();
            this.bonusCompleted.text = data.defiBonusCompleted.ToString();
            this.clanCompleted.text = data.defiClanCompleted.ToString();

        }
    }
}
