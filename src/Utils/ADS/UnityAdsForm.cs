using UnityEngine;

namespace Utils.ADS
{
}
