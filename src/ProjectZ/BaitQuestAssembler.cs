/*
 * Quest assembler for bait missions. It spawns one bait at the marker found by tag under the
 * marker parent, records it as a character, and schedules its pause so that BeginQuest can later
 * resume it.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class BaitQuestAssembler : AbstractQuestAssembler
    {
        private BaitFactory characterFactory;

        public BaitQuestAssembler(Mission mission)
            : base(mission)
        {
            characterFactory = CharacterFactories.Instance.GetBaitFactory();
        }

        #region Implementation hooks

        protected override void InstantiateCharacters()
        {
            Transform spawnMarker = MarkerParent.FindChildWithTagRecursively(Tags.BaitMarker);
            GameObject bait = characterFactory.CreateBait(quest.Region, spawnMarker);
            Characters.Add(bait);

            PauseCharacters();
        }

        #endregion
    }
}
