using UnityEngine;
using TGNetController;

/// <summary>
/// 클라→서버 입력 전송 DTO
/// </summary>
public class NetInput
{
    /// <summary>서버 기준 목표 방향(ppm.TargetAngle)</summary>
    public float serverTargetAngle;
    /// <summary>조이스틱 크기(0~1)</summary>
    public float accel;
    /// <summary>클라 입력 순번</summary>
    public ulong inputSequence;
}
