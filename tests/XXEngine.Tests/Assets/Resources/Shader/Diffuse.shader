Shader "Mobile/Diffuse" {}
