/*
 * Scores a drive and a park and applies damage from hard braking and collisions. Each frame,
 * Update re-picks at random intervals which lane side, ROADR or ROADL, earns credit.
 * RoadRunningScore then adds frame time to a per-wheel counter for each grounded wheel on that
 * side and switches that wheel's particle object. Hard braking and collisions lower health through
 * csGlobal and csBloodController. CalcScore, called at the end, turns the wheel times and the
 * parked pose into road and park scores plus bonuses, then reports success or failure. InitStart
 * must run first, since Update does nothing until it has fetched gValue and gBlood.
 */
using UnityEngine;
using P31RestKit;
using System;

public class csScore : MonoBehaviour {
	private Transform		myTransform;
	public csGlobal		gValue;
	public csBloodController gBlood;
	
	/// <summary>
	/// Stays false until InitStart, so Update returns at once before then.
	/// </summary>
	public	bool			Inited;
	public	float			curSpeed_s = 0;
	
	public int		CollisionCount = 0;
	private float   MaxScoreTime = 10.0f;
	/// <summary>
	/// Seconds until the credited lane side is re-picked. It starts at zero, so the first scoring
	/// frame picks a side at once.
	/// </summary>
	private float   curScoreTime;
	
	public GameObject FLPart;
	public GameObject FRPart;
	public GameObject BLPart;
	public GameObject BRPart;
	private string lastCollName = string.Empty;
	/// <summary>
	/// Running sum of braking values over consecutive hard-braking frames. It drops to 0 on any
	/// softer frame or once it passes constMaxHardBraking.
	/// </summary>
	public float  HardBraking = 0;
	public float  curBraking = 0;
	/// <summary>
	/// Cooldown in seconds after a counted collision. While it is above zero, every further
	/// collision is ignored; when it runs out, Update clears lastCollName.
	/// </summary>
	private float collingtime = 0;
	private float constMaxCollingTime = 1;			// 1 Combo Accident
	public bool  fStopScore = false;
	public bool  fSoundOff = false;
	
	public float drivingTime;
	/// <summary>
	/// Seconds each wheel spent grounded on the currently credited road side; CalcRoadScore
	/// averages these four.
	/// </summary>
	public float flTime;
	public float frTime;
	public float blTime;
	public float brTime;

	void Start()
	{
		// Every WLPART object has its four particle children switched off, but if there are
		// several, the fields keep only the last object's children.
		GameObject[] whs = GameObject.FindGameObjectsWithTag("WLPART");
		foreach(GameObject wh in whs) {
			FLPart = wh.transform.FindChild("FLParticle").gameObject;
			FRPart = wh.transform.FindChild("FRParticle").gameObject;
			BLPart = wh.transform.FindChild("BLParticle").gameObject;
			BRPart = wh.transform.FindChild("BRParticle").gameObject;
			
			FLPart.SetActive(false);
			FRPart.SetActive(false);
			BLPart.SetActive(false);
			BRPart.SetActive(false);
		}
		
		// 초기화
		Global.fDrivingStart = false;
		// Both phase flags are cleared so driving-time and parking-time counting start from a
		// known state.
		Global.fParkingStart = false;
	}
	/// <summary>
	/// Caches the components that Update, CalcScore and the collision handler rely on, and clears
	/// the collision cooldown so the first hit always counts.
	/// </summary>
	public void InitStart()
	{
		myTransform = transform;
		gValue = this.GetComponent<csGlobal>();
		gBlood = this.GetComponent<csBloodController>();
		
		fStopScore = false;
		collingtime = 0;
		lastCollName = string.Empty;
		
		Inited = true;
		fSoundOff = false;
	}
	
	/// <summary>
	/// Only resumes scoring; Inited and the collision cooldown are left as they are.
	/// </summary>
	public void InitRecordStart()
	{
		fStopScore = false;
	}
	
	void Update()
	{
		if(!Inited) {
			return;
		}
		
		// 리플레이 뷰이면 배출기 끄기
		if(gValue.fRecordView || gValue.fRecordViewStarted) {
			// Emitters are shut off in either replay state, before the fStopScore check, so they
			// go dark even when scoring has stopped.
			if(FLPart.activeSelf) {
				FLPart.SetActive(false);
			}
			if(FRPart.activeSelf) {
				FRPart.SetActive(false);
			}
			if(BLPart.activeSelf) {
				BLPart.SetActive(false);
			}
			if(BRPart.activeSelf) {
				BRPart.SetActive(false);
			}
		}
		
		if(fStopScore) {
			return;
		}
		
		// 우측, 좌측 변경 타이머
		curScoreTime -= Time.deltaTime;
		// Random.Range with int arguments excludes the upper bound, so tmp is 0 or 1 and each side
		// has an even chance.
		if(curScoreTime < 0) {
			curScoreTime = Global.GetRandomMaxScoreTime();
			int tmp = UnityEngine.Random.Range(0, 2);
			if(tmp <= 0) {
				Global.fRightScore = true;
			} else {
				Global.fRightScore = false;
			}
		}
		
		collingtime = collingtime - Time.deltaTime;
		if(collingtime < 0) {
			lastCollName = string.Empty;
			collingtime = 0;
		}
		
		// 주차가 시작되면 주행점수를 계산하지 않음
		if(Global.fParkingStart) {
			if(FLPart.activeSelf) {
				FLPart.SetActive(false);
			}
			if(FRPart.activeSelf) {
				FRPart.SetActive(false);
			}
			if(BLPart.activeSelf) {
				BLPart.SetActive(false);
			}
			if(BRPart.activeSelf) {
				BRPart.SetActive(false);
			}
		}
		
		// 리플레이 뷰는 점수 게산 하지 않음
		if(gValue.fRecordView) {		
			// In record view this return skips road scoring, both time counters and braking
			// damage; fRecordViewStarted alone does not stop them.
			return;
		}
		
		// Cached here so OnCollisionEnter, which runs outside Update, uses the speed from the last
		// scoring frame.
		curSpeed_s = gValue.curSpeed_s;
		RoadRunningScore(Time.deltaTime);
		
		// 주차 시간
		if(Global.fParkingStart) {
			gValue.ParkingTime += Time.deltaTime;
		}
		if(Global.fDrivingStart && !Global.fParkingStart) {
			gValue.RoadingTime += Time.deltaTime;
		}

		// Time.deltaTime appears on both sides of the next test and cancels out, so braking counts
		// as hard when Brake * speed * constBrakeW exceeds 0.03. For example, Brake 1, speed 10
		// and constBrakeW 0.01 give 0.1, which is hard braking.
		curBraking = gValue.Brake * gValue.curSpeed_s * Time.deltaTime * gValue.constBrakeW;
		
		if(curBraking > 0.03f * Time.deltaTime) { // hard breaking
			// Health Down
			gValue.HealthDown(curBraking);
			
			// Hard braking is only punished after enough accumulates in one unbroken run; crossing
			// constMaxHardBraking saves, takes a small health step and starts the sum over.
			HardBraking += curBraking;
			if(HardBraking > gValue.constMaxHardBraking) {
				// 게이지 업 Down
				gValue.SaveData();
				gBlood.SmallHealthDown();
				HardBraking = 0;
			}
		} else {
			HardBraking = 0;
		}
	}
	
	/// <summary>
	/// Road is scored before park, and LevelScore adds all four parts. Success needs both RoadScore
	/// and ParkScore above zero. If either calculation returns early, the csGlobal fields it would
	/// have set keep their earlier values.
	/// </summary>
	public void CalcScore()
	{
		CalcRoadScore();
		CalcParkScore();
		
		gValue.LevelScore = gValue.RoadScore + gValue.RoadBonousScore + gValue.ParkScore + gValue.ParkBonousScore;
		if(gValue.RoadScore > 0 && gValue.ParkScore > 0) {
			gValue.FinishedSuccessLevel();
		} else {
			gValue.FinishedFailedLevel();
		}
	}
	
	public void CalcRoadScore()
	{
		// Without a started drive and positive road and park times, no road score is written, and
		// the division by RoadingTime below cannot be by zero.
		if(!Global.fDrivingStart) {
			return;
		}
		if(gValue.RoadingTime <= 0) {
			return;
		}
		if(gValue.ParkingTime <= 0) {
			return;
		}

		// Wheel times grow only under the same flags and by the same frame time as RoadingTime, so
		// while both start from zero the rate stays between 0 and 1. For example, four wheels at
		// 40 s over 50 s of road time give 0.8.
		float collindexTime = (flTime + frTime + brTime + blTime) / 4;
		float roadingrate = collindexTime / gValue.RoadingTime;
		float newScore = roadingrate * gValue.constMaxRoadScore * (Global.gCurLevel + 1) * gValue.UserData.Licence;
		float newBonusScore = 0;
	
		// The bonus needs strictly more than 0.8, so the 0.8 example above earns none. At 0.9 it
		// adds 0.6 * 0.9 of the base maximum, scaled by level and licence.
		if(roadingrate > 0.8f) {
			newBonusScore = gValue.constMaxRoadScore * 0.6f * roadingrate * (Global.gCurLevel + 1) * gValue.UserData.Licence;
		}
		
		gValue.RoadScore = newScore;
		gValue.RoadBonousScore = newBonusScore;
		
		// 버스주행은 보너스로 추가로 점수가 나간다.
		if(gValue.UserData.BusType == 1) {
			// Bus driving multiplies both road parts by (1 + constBusWeight).
			gValue.RoadScore = newScore + newScore * gValue.constBusWeight;
			gValue.RoadBonousScore = newBonusScore + newBonusScore * gValue.constBusWeight;
		}
	}
	
	public void CalcParkScore()
	{
		// A park score needs more than one second of parking and a known end map; otherwise
		// ParkScore and ParkBonousScore are left as they were.
		if(gValue.ParkingTime <= 1f) {
			return;
		}
		
		// 주차 성공 여부
		if(Global.endMap == null) {
			return;
		}

		bool fInSlot = true;
		float tmpScore = 0;
		
		// The helper root is placed at the slot pose, its children are moved onto the car's centre
		// and four corners, and then the root is reset to the origin. The children keep their
		// local offsets, so their world coordinates become coordinates relative to the slot.
		GameObject TestTarget = GameObject.Instantiate(Resources.Load("Parkset/ParkCalcData"), new Vector3(0,0,0), Quaternion.identity) as GameObject;
		Transform TestTargetTr = TestTarget.transform;
		
		TestTargetTr.position = Global.endMap.GetParkPos();
		TestTargetTr.eulerAngles = Global.endMap.GetParkEuler();

		Transform Target0		= TestTargetTr.FindChild("Target0");
		Transform Target1		= TestTargetTr.FindChild("Target1");
		Transform Target2		= TestTargetTr.FindChild("Target2");
		Transform Target3		= TestTargetTr.FindChild("Target3");
		Transform Target4		= TestTargetTr.FindChild("Target4");
		
		Target0.position = myTransform.position;
		Target0.eulerAngles = myTransform.eulerAngles;
		
		Target1.position = myTransform.FindChild("FLPos").position;
		Target2.position = myTransform.FindChild("FRPos").position;
		Target3.position = myTransform.FindChild("BLPos").position;
		Target4.position = myTransform.FindChild("BRPos").position;
		
		TestTargetTr.position = new Vector3(0, 0, 0);
		TestTargetTr.eulerAngles = new Vector3(0, 0, 0);

		// Each corner must lie inside a box of x from -2 to 2 and z from -6 to 6 around the slot
		// centre; any corner outside fails the park.
		if(Target1.position.x < -2f || Target1.position.x > 2f || Target1.position.z < -6f || Target1.position.z > 6f) {
			fInSlot = false;
		}
		if(Target2.position.x < -2f || Target2.position.x > 2f || Target2.position.z < -6f || Target2.position.z > 6f) {
			fInSlot = false;
		}
		if(Target3.position.x < -2f || Target3.position.x > 2f || Target3.position.z < -6f || Target3.position.z > 6f) {
			fInSlot = false;
		}
		if(Target4.position.x < -2f || Target4.position.x > 2f || Target4.position.z < -6f || Target4.position.z > 6f) {
			fInSlot = false;
		}

		// Vector3.Angle is unsigned, so a car turned more than 45 degrees either way fails, and a
		// car facing the reverse direction (180 degrees) fails too.
		if(Vector3.Angle(TestTargetTr.forward, Target0.forward) > 45f) {
			fInSlot = false;
		}
		
		if(fInSlot) {
			gValue.ParkScore = gValue.constMaxParkScore * (Global.gCurLevel + 1) * gValue.UserData.Licence;
		}
				
		// 버스주차는 보너스로 추가로 점수가 나간다.
		if(gValue.UserData.BusType == 2) {
			// BusType is 2 here, so ParkScore becomes ParkScore * (1 + 2 * constBusWeight); a
			// weight of 0.5 doubles it.
			gValue.ParkScore = gValue.ParkScore + gValue.ParkScore * gValue.constBusWeight * gValue.UserData.BusType;
		}
		
		// 보너스 주차점수(위치, 각도)
		float diffdist = 0;
		float diffangle = 0;
		if(fInSlot) {
			// The root now sits at the origin, so this is the car centre's distance from the slot
			// centre.
			diffdist = Vector3.Distance(TestTargetTr.position, Target0.position);
			diffangle = Vector3.Angle(TestTargetTr.forward, Target0.forward);
			
			bool fbonous = true;
			
			// 보너스 점수
			// 위치
			if(diffdist <= gValue.constMaxParkBonousDist) {
				// Position and angle each give up to half of constMaxParkBonousScore, falling
				// linearly to zero at their limits. For example, a maximum of 100, a distance
				// limit of 2 and an offset of 0.5 give 50 * 1.5 / 2 = 37.5.
				gValue.ParkBonousScore = gValue.constMaxParkBonousScore / 2f * ((gValue.constMaxParkBonousDist - diffdist) / gValue.constMaxParkBonousDist);
			}
			// 각도
			if(diffangle < gValue.constMaxParkBonousAngle) {
				gValue.ParkBonousScore += gValue.constMaxParkBonousScore / 2f * ((gValue.constMaxParkBonousAngle - diffangle) / gValue.constMaxParkBonousAngle);
			}
		}

		if(gValue.UserData.BusType == 2) {
			gValue.ParkBonousScore = gValue.ParkBonousScore + gValue.ParkBonousScore * gValue.constBusWeight * gValue.UserData.BusType;
		}

		// The level and licence scaling runs whether or not the car was in the slot.
		gValue.ParkBonousScore = gValue.ParkBonousScore * (Global.gCurLevel + 1) * gValue.UserData.Licence;
		// Destroy takes effect at the end of the frame, after the measurements above have been
		// read.
		Destroy(TestTarget);
	}
	
	/// <summary>
	/// Only grounded wheels are examined, so a wheel in the air keeps its counter and its particle
	/// state unchanged.
	/// </summary>
	public void RoadRunningScore(float movedtime)
	{
		// 주행이 시작되지 않으면 리턴
		if(!Global.fDrivingStart) {
			return;
		}
		
		// 주차가 시작되면 주행점수를 계산하지 않음
		if(Global.fParkingStart) {
			return;
		}
		
		// Any ground type other than ROADR or ROADL earns nothing and turns that wheel's particle
		// off; a credited wheel shows particles only above speed 1.
		string groundtype = string.Empty;
		if(gValue.groundedFL) {
			bool fadding = false;
			groundtype = gValue.groundtypeFL;
			if(groundtype == "ROADR") {
				if(Global.fRightScore) {
					flTime += movedtime;
					fadding = true;
				}
			} else if(groundtype == "ROADL") {
				if(!Global.fRightScore) {
					flTime += movedtime;
					fadding = true;
				}
			}
				
			if(fadding) {
				if(gValue.curSpeed_s > 1.0f) {
					if(!FLPart.activeSelf) {
						FLPart.SetActive(true);
					}
				} else {
					if(FLPart.activeSelf) {
						FLPart.SetActive(false);
					}			
				}
			} else {
				if(FLPart.activeSelf) {
					FLPart.SetActive(false);
				}
			}
		}
		
		if(gValue.groundedFR) {
			bool fadding = false;
			
			groundtype = gValue.groundtypeFR;
			if(groundtype == "ROADR") {
				if(Global.fRightScore) {
					frTime += movedtime;
					fadding = true;
				}
			} else if(groundtype == "ROADL") {
				if(!Global.fRightScore) {
					frTime += movedtime;
					fadding = true;
				}
			}
			if(fadding) {
				if(gValue.curSpeed_s > 1.0f) {
					if(!FRPart.activeSelf) {
						FRPart.SetActive(true);
					}
				} else {
					if(FRPart.activeSelf) {
						FRPart.SetActive(false);
					}									
				}
			} else {
				if(FRPart.activeSelf) {
					FRPart.SetActive(false);
				}			
			}
		}
		
		if(gValue.groundedBL) {
			bool fadding = false;
			
			groundtype = gValue.groundtypeBL;
			if(groundtype == "ROADR") {
				if(Global.fRightScore) {
					blTime += movedtime;
					fadding = true;
				}
			} else if(groundtype == "ROADL") {
				if(!Global.fRightScore) {
					blTime += movedtime;
					fadding = true;
				}
			}
			
			if(fadding) {
				if(gValue.curSpeed_s > 1.0f) {
					if(!BLPart.activeSelf) {
						BLPart.SetActive(true);
					}
				} else {
					if(BLPart.activeSelf) {
						BLPart.SetActive(false);
					}
				}
			} else {
				if(BLPart.activeSelf) {
					BLPart.SetActive(false);
				}			
			}
		}

		if(gValue.groundedBR) {
			bool fadding = false;
			
			groundtype = gValue.groundtypeBR;
			if(groundtype == "ROADR") {
				if(Global.fRightScore) {
					brTime += movedtime;
					fadding = true;
				}
			} else if(groundtype == "ROADL") {
				if(!Global.fRightScore) {
					brTime += movedtime;
					fadding = true;
				}
			}
			if(fadding) {
				if(gValue.curSpeed_s > 1.0f) {
					if(!BRPart.activeSelf) {
						BRPart.SetActive(true);
					}
				} else {
					if(BRPart.activeSelf) {
						BRPart.SetActive(false);
					}
				}
			} else {
				if(BRPart.activeSelf) {
					BRPart.SetActive(false);
				}			
			}
		}
	}

	/// <summary>
	/// Every tag branch ignores a repeat of the previous counted tag and any hit during the
	/// one-second cooldown. A hit of any tag therefore blocks all others until Update clears the
	/// cooldown and lastCollName.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		// Sidewall
		if(collision.gameObject.tag == "SIDEWALL")  {
			if(lastCollName == "SIDEWALL") {
				return;
			}
			if(collingtime > 0) {
				return;
			}
			lastCollName = "SIDEWALL";
			collingtime = constMaxCollingTime;
			
			gBlood.HealthDown();
			gValue.PlayCrashSound();
			
			// Damage scales with the cached speed: curSpeed_s * constCollW.
			gValue.HealthDown(curSpeed_s * gValue.constCollW);
			gValue.SaveData();
		} 
		else if(collision.gameObject.tag == "BackCar")  //차
		{
			if(lastCollName == "BackCar") {
				return;
			}
			if(collingtime > 0) {
				return;
			}
			
			collingtime = constMaxCollingTime;
			lastCollName = "BackCar";
			
			gValue.PlayCrashSound();
			float passValue = curSpeed_s * gValue.constCollW;
			gValue.HealthDown(passValue);
			// A hit on a car or bus hard enough to pass constAccidentCause counts as an accident
			// and adds a black mark; a softer one only lowers the blood gauge.
			if(passValue > gValue.constAccidentCause) {
				gBlood.BlackMarkUp();
				gValue.UserData.BlackMarks += 1;
			} else {
				gBlood.HealthDown();
			}
			gValue.SaveData();
		}
		else if(collision.gameObject.tag == "BackBus")  //버스
		{
			if(lastCollName == "BackBus") {
				return;
			}
			if(collingtime > 0) {
				return;
			}
			
			collingtime = constMaxCollingTime;
			lastCollName = "BackBus";
			
			gValue.PlayCrashSound();
			float passValue = curSpeed_s * gValue.constCollW;
			gValue.HealthDown(passValue);
			if(passValue > gValue.constAccidentCause) {
				gBlood.BlackMarkUp();
				gValue.UserData.BlackMarks += 1;
			} else {
				gBlood.HealthDown();
			}
			gValue.SaveData();
		}
		else if(collision.gameObject.tag == "ParkBus")
		{
			if(lastCollName == "ParkBus") {
				return;
			}
			if(collingtime > 0) {
				return;
			}
			
			// 속도가 일정 이상이면 사고.
			// HardBreaking의 2배의 경우로 데미지
			collingtime = constMaxCollingTime;
			lastCollName = "ParkBus";
			gBlood.HealthDown();
			gValue.PlayCrashSound();
			// Parked buses deal four times the normal collision damage.
			gValue.HealthDown(curSpeed_s * gValue.constCollW * 4);
			gValue.SaveData();
		}
	}
		
	void OnGUI()
	{
	}
}
