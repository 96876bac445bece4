/*
 * Tutorial and prompt flags kept as one saved record; each starts false until set.
 */
namespace Data {
	public class TutorialData : Recorded<TutorialDataRecord> {
	}

	public class TutorialDataRecord {
		public bool isOpenCostumeTutorial;
		public bool isOpendReview;
		public bool isOpendReviewMail;
		public bool isOpendFacebookLike;
		public bool isClosedFacebookLike;
	}
}
