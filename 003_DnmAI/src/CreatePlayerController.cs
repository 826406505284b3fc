/*
 * Drives new-player creation. OnShow plays the login music and pops up name entry. A confirmed
 * name is stored and drama 1 plays, and when the drama ends actor selection is shown. Choosing an
 * actor sends CreatePlayerReq. On result 300 the first data load runs and the game then moves to
 * the patch scene or the main scene. Other results show their code as a message, and a missing
 * response returns to login.
 */
using System;
using DivinaMProtocol.Player;
using UnityEngine;
using DivinaMProtocol;
using Galnevia.Tutorial;

public class CreatePlayerController : UIViewContainer {
    public SelectActorController SelectActorView;
    public EnterNameController EnterNameView;
    public ActivationCodeController ActivationCodeView;

    public override string Title { get { return name; } }

    protected override void Start() {
        base.Start();
        // The controller shows itself as soon as it starts.
        Show();
    }

    protected override void OnShow(object info) {

        AudioClip vclip = Resources.Load<AudioClip>("BGM/LOGIN");
        AudioManager.Instance.Play(AudioManager.AudioType.BGM, vclip);
        
		EnterNameView.ConfirmNameEvent += ConfirmNameHandler;
        SelectActorView.ConfirmActorEvent += ConfirmActorHandler;
        SelectActorView.Hide(true);
        UIManager.Instance.Popup(EnterNameView);
    }

    private void ConfirmNameHandler(string name) {
        EnterNameView.Hide(false);
        ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.Name = name;
		UIManager.Instance.Popup(UIName.Drama,
							   new DramaShowData {
		                           dramaID = 1,
		                           completeCallback = SelectActorDramaEndHandler
		                       });
    }

    private void SelectActorDramaEndHandler() {
        SelectActorView.Show();
    }

    private void ConfirmActorHandler(int index) {
        CreatePlayerReq req = new CreatePlayerReq();
        // The name is read again from the input field's value, not from the name stored in
        // ConfirmNameHandler. The index is cast to byte, so only values 0 to 255 are sent
        // unchanged.
        req.Name = EnterNameView.NameField.value;
        req.ActorIndex = (byte)index;

        req.UnityID = SystemInfo.deviceUniqueIdentifier;

        ModuleBase<PlayerDataModule>.Instance.SendCommand(req, CreateEndHandler);
    
    }

    private void CreateEndHandler(ServerServiceEvent evt) {
        var res = evt.data as CreatePlayerRes;
        if (res != null) {
            if ((int)res.iResultValue == 300) {
				Action StartGameAct = () => {
						// Pending patch files send the player to the 3Patch scene first. Otherwise
						// 4Main opens on the Map view during the party tutorial and on Main in
						// every other case.
						if(Singleton<AssetManager>.Instance.ListPatchFiles().Length > 0)
						{
							DNMTools.LoadLevel("3Patch", true);
						} else {
							 //start game.
				            if (TutorialManager.Instance.IsRunning && TutorialManager.Instance.CurrentScript is PartyTutorialScript) {
				                DNMTools.LoadLevel("4Main", UIName.Map, null, true);
				            } else {
				                DNMTools.LoadLevel("4Main", UIName.Main, null, true);
				            }
						}
				};
				LoadFirstDataStep initStep = new LoadFirstDataStep(null, StartGameAct);
				initStep.Start();
            } else {
                DNMTools.ShowMessage((int)res.iResultValue);
            }
        } else {
            Debug.LogWarning("創角失敗，回傳資料不正確");
            DNMTools.LoadLevel("3Login", false);
        }
    }
}
