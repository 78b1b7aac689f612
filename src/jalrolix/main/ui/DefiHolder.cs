/*
 * Shows up to three challenges in three fixed slots and replaces one when the player asks to drop
 * it. Init clears the slots and fills top, middle and down from the first three entries of the
 * data. It picks a template by challenge type and uses a placeholder where the list runs out. Each
 * card is given OnDefiRemoveAsked, which outside demo mode asks DefiService to remove the
 * challenge and puts the returned replacement, or the placeholder, into the first empty slot.
 */
using quarefen.jalrolix.services;
using quarefen.VSS;
using quarefen.VSS.defaults;
using System.Collections.Generic;
using UnityEngine;

namespace quarefen.jalrolix.main.ui
{
    public class DefiHolder : MonoBehaviour
    {
        /// <summary>
        /// Slot parents, filled in the order top, middle, down by both Init and OnDefiRemoveAsked.
        /// </summary>
        [SerializeField]
        Transform DefiTopTransform;

        [SerializeField]
        Transform DefiMiddleTransform;

        [SerializeField]
        Transform DefiDownTransform;

        /// <summary>
        /// There is one template per challenge type, plus noDefiTemplate for an empty slot. The
        /// typed templates receive the challenge data through their five-argument SetDefi.
        /// </summary>
        [SerializeField]
        DefiManagerClan clanDefiTemplate;

        [SerializeField]
        DefiManagerWoky wokyDefiTemplate;

        [SerializeField]
        DefiManagerBonus bonusDefiTemplate;

        [SerializeField]
        DefiManager noDefiTemplate;


        /// <summary>
        /// With two challenges, for example, top and middle get typed cards and down gets the
        /// placeholder. A challenge whose type is none of Bonus, Clan or Woky leaves its slot with
        /// no child.
        /// </summary>
        public void Init(commons.models.DefisData data)
        {
            // Unity defers Destroy to the end of the frame, so the old cards still count as
            // children until then.
            RemoveChilds(DefiTopTransform);
            RemoveChilds(DefiMiddleTransform);
            RemoveChilds(DefiDownTransform);


            if (data.defis.Count > 0)
            {
                var def = data.defis[0];

                if (def.type == commons.models.DefiType.Bonus)
                {
                    var go = Instantiate<DefiManagerBonus>(bonusDefiTemplate, DefiTopTransform);
                    go.SetDefi(def.id, def.explaination, def.reward, def.target, OnDefiRemoveAsked);
                }
                else if (def.type == commons.models.DefiType.Clan)
                {
                    var go = Instantiate<DefiManagerClan>(clanDefiTemplate, DefiTopTransform);
                    go.SetDefi(def.id, def.explaination, def.reward, def.target, OnDefiRemoveAsked);
                }
                else if (def.type == commons.models.DefiType.Woky)
                {
                    var go = Instantiate<DefiManagerWoky>(wokyDefiTemplate, DefiTopTransform);
                    go.SetDefi(def.id, def.explaination, def.reward, def.target, OnDefiRemoveAsked);
                }
            }
            else
            {
                Instantiate<DefiManager>(noDefiTemplate, DefiTopTransform);
            }

            if (data.defis.Count > 1)
            {
                var def = data.defis[1];

                if (def.type == commons.models.DefiType.Bonus)
                {
                    var go = Instantiate<DefiManagerBonus>(bonusDefiTemplate, DefiMiddleTransform);
                    go.SetDefi(def.id, def.explaination, def.reward, def.target, OnDefiRemoveAsked);
                }
                else if (def.type == commons.models.DefiType.Clan)
                {
                    var go = Instantiate<DefiManagerClan>(clanDefiTemplate, DefiMiddleTransform);
                    go.SetDefi(def.id, def.explaination, def.reward, def.target, OnDefiRemoveAsked);
                }
                else if (def.type == commons.models.DefiType.Woky)
                {
                    var go = Instantiate<DefiManagerWoky>(wokyDefiTemplate, DefiMiddleTransform);
                    go.SetDefi(def.id, def.explaination, def.reward, def.target, OnDefiRemoveAsked);
                }
            }
            else
            {
                Instantiate<DefiManager>(noDefiTemplate, DefiMiddleTransform);
            }

            if (data.defis.Count > 2)
            {
                var def = data.defis[2];
                if (def.type == commons.models.DefiType.Bonus)
                {
                    var go = Instantiate<DefiManagerBonus>(bonusDefiTemplate, DefiDownTransform);
                    go.SetDefi(def.id, def.explaination, def.reward, def.target, OnDefiRemoveAsked);
                }
                else if (def.type == commons.models.DefiType.Clan)
                {
                    var go = Instantiate<DefiManagerClan>(clanDefiTemplate, DefiDownTransform);
                    go.SetDefi(def.id, def.explaination, def.reward, def.target, OnDefiRemoveAsked);
                }
                else if (def.type == commons.models.DefiType.Woky)
                {
                    var go = Instantiate<DefiManagerWoky>(wokyDefiTemplate, DefiDownTransform);
                    go.SetDefi(def.id, def.explaination, def.reward, def.target, OnDefiRemoveAsked);
                }
            }
            else
            {
                Instantiate<DefiManager>(noDefiTemplate, DefiDownTransform);
            }

        }

        /// <summary>
        /// Receives the id of a card whose button was pressed. In demo mode only an alert is shown,
        /// and the card also stays, since DefiManager skips its own Destroy for demo profiles.
        /// </summary>
        private void OnDefiRemoveAsked(int id)
        {
            var ps = Services.Instance.GetService<ProfileService>();
            if (ps.Profile.isDemoProfile)
            {
                var popup = UtilsManager.Instance.CreatePopup();
                var popupData = new PopupViewData
                {
                    message = "Vous êtes en mode démo, vous ne pouvez pas changer de défi.",
                    popupType = PopupType.alert,
                    yesText = "Ok"
                };
                popup.Prepare(popupData);
                popup.Show(b => { }, () => {  });
            }
            else
            {
                var ds = Services.Instance.GetService<DefiService>();
                ds.RemoveDefi(d => {

                    // The replacement goes into the first slot with no child, checked top, middle,
                    // down. This relies on the pressed card having been destroyed by then, leaving
                    // its slot empty.
                    Transform t = null;
                    if (DefiTopTransform.childCount == 0)
                    {
                        t = DefiTopTransform;
                    }
                    else if (DefiMiddleTransform.childCount == 0)
                    {
                        t = DefiMiddleTransform;
                    }
                    else if (DefiDownTransform.childCount == 0)
                    {
                        t = DefiDownTransform;
                    }


                    // A null result means no replacement, so the slot gets the placeholder. The
                    // slot is cleared first only when a challenge came back.
                    if (d != null)
                    {
                        RemoveChilds(t);
                        if (d.type == commons.models.DefiType.Bonus)
                        {
                            var go = Instantiate<DefiManagerBonus>(bonusDefiTemplate, t);
                            go.SetDefi(d.id, d.explaination, d.reward, d.target, OnDefiRemoveAsked);
                        }
                        else if (d.type == commons.models.DefiType.Clan)
                        {
                            var go = Instantiate<DefiManagerClan>(clanDefiTemplate, t);
                            go.SetDefi(d.id, d.explaination, d.reward, d.target, OnDefiRemoveAsked);
                        }
                        else if (d.type == commons.models.DefiType.Woky)
                        {
                            var go = Instantiate<DefiManagerWoky>(wokyDefiTemplate, t);
                            go.SetDefi(d.id, d.explaination, d.reward, d.target, OnDefiRemoveAsked);
                        }
                    }
                    else
                    {                        
                        Instantiate<DefiManager>(noDefiTemplate, t);
                    }
                }, id);
            }
        }

        /// <summary>
        /// Destroys the GameObject of each direct child of t; deeper descendants go with their
        /// parents.
        /// </summary>
        private void RemoveChilds(Transform t)
        {
            List<Transform> toKill = new List<Transform>();
            foreach (Transform child in t)
            {
                toKill.Add(child);
            }

            foreach (var go in toKill)
            {
                Destroy(go.gameObject);
            }
        }
    }
}
