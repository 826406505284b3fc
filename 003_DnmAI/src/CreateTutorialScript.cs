/*
 * Minimal tutorial whose coroutine waits for the "4Create" tutorial UI, then for all popups to
 * close, and ends.
 */
using Galnevia.Tutorial;
using DivinaMProtocol;
using System.Collections;

public class CreateTutorialScript : TutorialScript {

    protected override IEnumerator OnTutorial(object data) {
        yield return new WaitForTutorialUI("4Create", -1);
        yield return new WaitForPopup();
    }

    protected override void OnTerminate() {
    }
}
